/*
 * Stages the files of one model run in a scratch folder beside the executable, then publishes the
 * results. CreateTempFolders wipes and recreates Temp/Data and Temp/Results.
 * ExportInputFilesForRiskGroup writes one sub-model's input tables as CSV files into Data.
 * MoveResultsFromTempToDestFolder takes the known result CSVs found in Results, rewrites them into
 * the output folder with the sub-model name as prefix, and adds an .xlsx copy of each.
 * CopyExcelTemplateToDestFolder places a template workbook there and fills it with the merged
 * results.
 */
using System;
using System.IO;
using System.Data;

using HivModellingTool.Properties;
using OfficeOpenXml;

namespace HivModellingTool.Utils
{
    public class TemporaryFilesManager
    {
        #region Public Methods


        public TemporaryFilesManager(Models.HivModel inputParamsModel)
        {
            _inputParamsModel = inputParamsModel;
        }

        /// <summary>
        /// Deleting first means each run starts from empty folders; CreateDirectory also creates
        /// the missing Temp parent.
        /// </summary>
        public void CreateTempFolders()
        {
            DeleteTempFolders();

            Directory.CreateDirectory(TempFilesDataPath);
            Directory.CreateDirectory(TempFilesResultsPath);
        }

        public void DeleteTempFolders()
        {
            if (Directory.Exists(_tempFilesBasePath))
                DeleteDirectory(_tempFilesBasePath);
        }


        /// <summary>
        /// Only the enabled model types write files. London types write two CSVs per data name: the
        /// plain table (flag false) and one with an _ALL suffix (flag true), so data name X gives
        /// X.csv and X_ALL.csv. Everything goes to the same Data folder and type 2 runs last, so a
        /// name shared by several managers ends up holding the last writer's table. Input files
        /// always use ',' and '.', regardless of user settings.
        /// </summary>
        public void ExportInputFilesForRiskGroup(Models.HivSubModel hivSubModel)
        {
            if(_inputParamsModel.IncidenceModelRun)
            {
                IncidencePopulationDataManager incidenceMgr = _inputParamsModel.IncidencePopulationDataMgr;
                string[] dataNames = incidenceMgr.DataNames;

                foreach(string dataName in dataNames){
                    var table = incidenceMgr.GetDataTableForRiskGroup(dataName, hivSubModel);
                    CSVUtilities.SaveDataTableToCSV(table, Path.Combine(TempFilesDataPath, dataName + ".csv"), ",", ".");
                }
            }

            if(_inputParamsModel.LondonType1ModelRun)
            {
                LondonPopulationDataManager londonMgr = _inputParamsModel.LondonPopulationType1DataMgr;
                string[] dataNames = londonMgr.DataNames;

                foreach(string dataName in dataNames){
                    CSVUtilities.SaveDataTableToCSV(londonMgr.GetDataTableForRiskGroup(dataName, hivSubModel, false), Path.Combine(TempFilesDataPath, dataName + ".csv"), ",", ".");
                    CSVUtilities.SaveDataTableToCSV(londonMgr.GetDataTableForRiskGroup(dataName, hivSubModel, true), Path.Combine(TempFilesDataPath, dataName + "_ALL.csv"), ",", ".");
                }
            }

            if(_inputParamsModel.LondonType2ModelRun)
            {
                LondonPopulationDataManager londonMgr = _inputParamsModel.LondonPopulationType2DataMgr;
                string[] dataNames = londonMgr.DataNames;

                foreach (string dataName in dataNames)
                {
                    CSVUtilities.SaveDataTableToCSV(londonMgr.GetDataTableForRiskGroup(dataName, hivSubModel, false), Path.Combine(TempFilesDataPath,dataName + ".csv"), ",", ".");
                    CSVUtilities.SaveDataTableToCSV(londonMgr.GetDataTableForRiskGroup(dataName, hivSubModel, true), Path.Combine(TempFilesDataPath, dataName + "_ALL.csv"), ",", ".");
                }
            }
        }

        /// <summary>
        /// Only the names in _csvFiles are looked for, and a missing one is skipped. Each file is
        /// loaded with its header row and saved again with the delimiter and decimal separator from
        /// the user settings, plus the version and run end time. With prefix G1, Result_main.csv
        /// becomes G1_Result_main.csv and G1_Result_main.xlsx.
        /// </summary>
        public void MoveResultsFromTempToDestFolder(Models.HivSubModel hivSubModel)
        {
            string destinationPath = _inputParamsModel.AbsoluteOutputResultsPath;
            string filePrefix = hivSubModel.Name;
            string lastIterTimeStamp = hivSubModel.RunEndTimeStr;
            string delimiter = Properties.Settings.Default.ListSeparator;
            string decSeparator = Properties.Settings.Default.DecimalSeparator;
            string versionString = App.LongVersionString;

            // Create output folder, if doesn't exist already
            if (!Directory.Exists(destinationPath))
                Directory.CreateDirectory(destinationPath);

            // Delate CSV files from destination folder
            CleanFolderForHivSubModel(destinationPath, filePrefix);

            // Copy results
            foreach (string file in _csvFiles)
            {
                String sourceFile = Path.Combine(TempFilesResultsPath, file);
                String destFile = Path.Combine(destinationPath, filePrefix + "_" + file);

           
                if (File.Exists(sourceFile))
                {
                    // If the .xlsx is open elsewhere, ExportData throws ExcelTemplLockedException,
                    // which ends the loop and leaves later files uncopied. Old .xlsx files are not
                    // deleted beforehand; ExportData reopens the existing workbook and clears its
                    // DATA and META INFO sheets.
                    var tableWithName = CSVUtilities.LoadDataTableFromCSVFile(sourceFile, null, true);
                    CSVUtilities.SaveDataTableToCSV(tableWithName, destFile, delimiter, decSeparator, versionString, lastIterTimeStamp);


                    // Now also export it to the XLSX, since it seems to be much faster
                    ExcelApi.ExportData(destFile.Replace(".csv", ".xlsx"), tableWithName, versionString, lastIterTimeStamp);
                        

                }
            }
        }

        /// <summary>
        /// The template is copied only when the output workbook does not exist yet, so a workbook
        /// from an earlier run keeps its other sheets and only DATA and META INFO are rewritten.
        /// Nothing is exported when no output workbook exists, or when the merged table has no
        /// columns or no rows.
        /// </summary>
        public void CopyExcelTemplateToDestFolder(Models.HivSubModel hivSubModel)
        {
            string destinationPath = _inputParamsModel.AbsoluteOutputResultsPath;

            // Create output folder, if doesn't exist already
            if (!Directory.Exists(destinationPath))
                Directory.CreateDirectory(destinationPath);

            // Excel Template
            string versionString = App.LongVersionString;
            string lastIterTimeStamp = hivSubModel.RunEndTimeStr;

            string templateName = Properties.Settings.Default.ExcelTemplateName;
            var fileTemplate = Path.Combine(_templateFilesPath, templateName);
            var fileOut = Path.Combine(destinationPath, hivSubModel.Name + "_" + templateName);

            if(File.Exists(fileTemplate) && !File.Exists(fileOut))
                File.Copy(fileTemplate, fileOut, true);

            // Merge results in a single table and export them on the template
            DataTable mergedResults = hivSubModel.GetMergedResultsTable();
            if (File.Exists(fileOut) & mergedResults.Columns.Count > 0 & mergedResults.Rows.Count > 0)
                ExcelApi.ExportData(fileOut, hivSubModel.GetMergedResultsTable(), versionString, lastIterTimeStamp);
        }

        #endregion  // Methods

        #region Proerties

        public string TempFilesDataPath
        {
            get { return Path.Combine(_tempFilesBasePath, "Data"); }
        }

        public string TempFilesResultsPath
        {
            get { return Path.Combine(_tempFilesBasePath, "Results"); }
        }

        #endregion // Properties

        #region Private Methods
        /// <summary>
        /// Removes this sub-model's previous CSV outputs and chart images by their fixed names, so
        /// a result not produced again cannot leave a stale file behind. Other files in the folder
        /// are left alone.
        /// </summary>
        private void CleanFolderForHivSubModel(string destinationPath, string filePrefix)
        {
            foreach (string file in _csvFiles)
            {
                String destFile = Path.Combine(destinationPath, filePrefix + "_" + file);
                if (File.Exists(destFile))
                    File.Delete(destFile);
            }

            foreach (string file in _chartFiles)
            {
                String destFile = Path.Combine(destinationPath, filePrefix + "_" + file);
                if (File.Exists(destFile))
                    File.Delete(destFile);
            }
        }

        /// <summary>
        /// File.Delete fails on read-only files, so attributes are reset first. Subfolders are
        /// emptied recursively so that the final non-recursive Directory.Delete finds the folder
        /// empty.
        /// </summary>
        private void DeleteDirectory(string target_dir)
        {
            string[] files = Directory.GetFiles(target_dir);
            string[] dirs = Directory.GetDirectories(target_dir);

            foreach (string file in files)
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            Directory.Delete(target_dir, false);
        }

        #endregion // Private Methods

        #region Variables
        /// <summary>
        /// Base of the scratch folders that CreateTempFolders and DeleteTempFolders wipe
        /// completely.
        /// </summary>
        string _tempFilesBasePath = Path.Combine(App.ExecutablePath, "Temp");
        string _templateFilesPath = Path.Combine(App.ExecutablePath, "Templates");
        Models.HivModel _inputParamsModel;

        /// <summary>
        /// Fixed result and chart file names; only these are copied or cleaned for each sub-model.
        /// </summary>
        static string[] _csvFiles = new string[] { "Result_main.csv", "Result_LM_1.csv", "Result_LM_2.csv", "Result_BS.csv", "Param_BS.csv", "Result_main_ConfIntervals.csv" };
        static string[] _chartFiles = new string[] { "HIVDiagnoses.png", "CD4Counts1.png", "CD4Counts2.png", "CD4Counts3.png", "CD4Counts4.png", "HIVAIDSCasesCount.png", "AIDSCasesCount.png", "TotNumHIVInf.png", "TimeToDiagnosis.png", "PropUndiag.png", "NumHIVInf.png" };

        #endregion // Variables
    }
}
