/*
 * Checks and loads a fixed set of CSV count files for one data type from a folder, collecting
 * problems in ValidationDetails instead of throwing. The constructor stores the folder and type
 * and calls Validate, which runs ValidateSelf on the optional file first and then the required
 * ones. Each file is loaded through CSVUtilities with an error handler that records format errors
 * under that file's identifier. The first loaded file with risk-category columns fixes their
 * names, and later files must carry the same set. Files passing every check are kept by name with
 * their clipped year range, and GetDataTableForRiskGroup serves a year column plus one count
 * column from them.
 */
namespace HivModellingTool.Utils
{
    using HivModellingTool.Properties;
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;


    public class LondonPopulationDataManager : ValidationBase
    {
        /// <summary>
        /// The integer value of the member fills the file name pattern; e.g. AIDS (1) selects
        /// HIV_CD4_LM_1_1.csv through HIV_CD4_LM_1_9.csv.
        /// </summary>
        public enum DataType
        {
            ERROR,
            AIDS,
            HIV_RELATED_SYMPTOMS
        }

        /// <summary>
        /// Patterns with the data type number in {0}; a missing file from this list is recorded as
        /// an error.
        /// </summary>
        private readonly string[] REQUIRED_FILES = new string[] { "HIV_CD4_LM_{0}_1", "HIV_CD4_LM_{0}_2",
                                                                  "HIV_CD4_LM_{0}_3", "HIV_CD4_LM_{0}_4",
                                                                  "HIV_CD4_LM_{0}_5", "HIV_CD4_LM_{0}_6",
                                                                  "HIV_CD4_LM_{0}_7", "HIV_CD4_LM_{0}_8",
                                                                  "HIV_CD4_LM_{0}_9"};

        /// <summary>
        /// A missing optional file is recorded only as a message, and an empty one is accepted.
        /// </summary>
        private readonly string[] OPTIONAL_FILES = new string[] { "HIV_CD4_LM_{0}_0" };

        private DataType _dataType;

        private string _inputDataPath;

        /// <summary>
        /// Accepted tables, keyed by file name without extension (e.g. HIV_CD4_LM_1_3), with the
        /// first column renamed Year.
        /// </summary>
        private Dictionary<string, DataTable> _populationData;

        /// <summary>
        /// Year range of each accepted table, clipped to the settings' MinYear and MaxYear; a table
        /// with no rows gets no entry.
        /// </summary>
        private Dictionary<string, Tuple<ushort, ushort>> _minMaxYears;

        /// <summary>
        /// Risk-category column names, taken from the first loaded file that has such columns;
        /// later files are compared against this list.
        /// </summary>
        private List<string> _riskCategories;

        /// <summary>
        /// Same as calling the constructor; the result carries the validation outcome instead of
        /// throwing.
        /// </summary>
        public static LondonPopulationDataManager LoadData(string inputDataPath, DataType dataType)
        {
            var loader = new LondonPopulationDataManager(inputDataPath, dataType);
            return loader;
        }

        public List<string> RiskCategories => _riskCategories;

        public Dictionary<string, Tuple<ushort, ushort>> MinMaxYears => _minMaxYears;

        /// <summary>
        /// Array of names corresponding to the data manager.
        /// </summary>
        public string[] DataNames => _populationData.Keys.ToArray();

        /// <summary>
        /// The fields must be set before Validate, because ValidateSelf reads all of them.
        /// </summary>
        public LondonPopulationDataManager(string inputDataPath, DataType dataType)
        {
            _dataType = dataType;
            _inputDataPath = inputDataPath;
            _minMaxYears = new Dictionary<string, Tuple<ushort, ushort>>();
            _populationData = new Dictionary<string, DataTable>();
            _riskCategories = new List<string>();

            Validate();
        }

        protected override void ValidateSelf()
        {
            var minYear = Settings.Default.MinYear;
            var maxYear = Settings.Default.MaxYear;

            // A relative path is recorded as an error, but checking of the files still goes on.
            if(!Path.IsPathRooted(_inputDataPath))
                ValidationDetails.AddError("PATH_NOT_ROOTED", "Input data path is not rooted (should start with a drive letter)");

            // Format errors from the loader are stored under FILE_FORMAT_ plus the file
            // identifier, which the ContainsKey checks below look up.
            Action<string, string> addErrorToValidationDetails = (string fieldName, string errorMessage) =>
            {
                ValidationDetails.AddError("FILE_FORMAT_" + fieldName, errorMessage);
            };


            foreach (string dataFile in OPTIONAL_FILES)
            {
                // s becomes the key for stored data, identifier the suffix of validation keys, and
                // fileName the name on disk.
                string s = string.Format(dataFile, (int)_dataType);
                string identifier = s.ToUpper();
                string fileName = s + ".csv";
                int fileStartYear = -1;
                int fileEndYear = -1;
                bool checksPassed = true;
                if (!File.Exists(Path.Combine(_inputDataPath, fileName)))
                {
                    ValidationDetails.AddMessage("FILE_NOT_FOUND_" + identifier, $"Optional file {fileName} has not been found.");
                    checksPassed = false;
                }
                else
                {
                    // BindParameter fixes the identifier, so the loader's one-argument handler
                    // records errors for this file. Version and Timestamp columns are dropped.
                    var fileData = CSVUtilities.LoadDataTableFromCSVFile(Path.Combine(_inputDataPath, fileName), BindParameter(addErrorToValidationDetails, identifier).Invoke, true);

                    // A format error fails the file, but the part of the table read before the
                    // error still goes through the category check below.
                    if (ValidationDetails.Errors.ContainsKey(("FILE_FORMAT_" + identifier)))
                        checksPassed = false;

                    // The first column is treated as years, whatever its header says.
                    fileData.Columns[0].ColumnName = "Year";
                    var riskCategories = fileData.Columns.Cast<DataColumn>().Select(dc => dc.ColumnName).Skip(1).ToList();

                    if (_riskCategories.Count == 0)
                    {
                        _riskCategories = riskCategories;
                    }
                    else
                    {
                        var hashSetA = new HashSet<string>(_riskCategories);
                        // SetEquals ignores order and duplicates, so the same categories in a
                        // different column order still pass.
                        var checkRiskCategories = hashSetA.SetEquals(riskCategories);
                        if (!checkRiskCategories)
                        {
                            ValidationDetails.AddError("DIFFERENT_RISK_CATEGORIES_" + identifier, $"File {fileName} contains different risk categories than those found in the previously loaded csv files.");
                            checksPassed = false;
                        }
                    }

                    if (fileData.Columns.Count < 2)
                    {
                        ValidationDetails.AddError("WRONG_COLUMN_COUNT_" + identifier, $"File {fileName} contains fewer than two columns.");
                        checksPassed = false;
                    }

                    if (checksPassed)
                    {
                        // Year cells are converted to int, so a fractional value is rounded to the
                        // nearest whole number, with halves going to the even one.
                        var years = fileData.AsEnumerable().Select(x => Convert.ToInt32(x[0])).ToList();
                        // Every risk-category column is gathered here and tested for negative
                        // counts below.
                        var values = fileData.AsEnumerable().SelectMany(x => x.ItemArray.Skip(1)).Select(v => Convert.ToSingle(v)).ToList();
                        if (years.Count == 0)
                        {
                            if (fileName == $"HIV_CD4_LM_{(int)_dataType}_0.csv")
                                ValidationDetails.AddMessage("FILE_EMPTY_" + identifier, $"File {fileName} does not provide any data. Assuming all cases have a CD4 count.");
                            else
                                ValidationDetails.AddMessage("FILE_EMPTY_" + identifier, $"Optional file {fileName} contains no records.");
                        }
                        else
                        {
                            // The range is clipped to the settings. E.g. with 1980–2020, a file
                            // spanning 2019–2025 keeps 2019–2020, while 2021–2025 gives start 2021
                            // above end 2020 and fails.
                            fileStartYear = Math.Max(minYear, Convert.ToInt32(years.Min()));
                            fileEndYear = Math.Min(maxYear, Convert.ToInt32(years.Max()));

                            if (fileStartYear > fileEndYear)
                            {
                                ValidationDetails.AddError("YEARS_OUTSIDE_RANGE_" + identifier,
                                $"File {fileName} has start year and/or end year outside of range [{minYear}, {maxYear}].");
                                checksPassed = false;
                            }
                            else
                            {

                                // Each year must be strictly greater than the one before. i
                                // indexes the skipped sequence, so years[i] is the predecessor,
                                // and 2000, 2001, 2001 fails.
                                var checkIncreasingYears = years.Skip(1)
                                                                .Select((v, i) => v > years[i])
                                                                .All(v => v);

                                if (!checkIncreasingYears)
                                {
                                    ValidationDetails.AddError("YEARS_NOT_IN_ORDER_" + identifier, $"Years in file {fileName} are not in an increasing order.");
                                    checksPassed = false;
                                }

                                // Gaps inside the clipped range are only messages; e.g. years 2000
                                // and 2003 report 2001, 2002. Years outside the clipped range play
                                // no part here.
                                var missingYears = Enumerable.Range(fileStartYear, fileEndYear - fileStartYear + 1).Except(years).ToList();
                                if (missingYears.Count > 0)
                                    ValidationDetails.AddMessage("MISSING_YEARS_" + identifier, $"File {fileName} does not provide data for year(s) {string.Join(", ", missingYears)}. Missing data for those years will be initialised to 0.");

                                // Every count cell, across all category columns, must be zero or
                                // more.
                                var checkNonNegatives = values.All(v => v >= 0.0f);
                                if (!checkNonNegatives)
                                {
                                    ValidationDetails.AddError("NEGATIVE_COUNT_" + identifier, $"File {fileName} contains negative counts.");
                                    checksPassed = false;
                                }
                            }
                        }
                    }

                    if (checksPassed)
                    {
                        // Stored under s, so it appears in DataNames. A year range is added only
                        // when rows were found.
                        _populationData.Add(s, fileData);
                        if (fileStartYear > -1 && fileEndYear > -1)
                        {
                            Tuple<ushort, ushort> t = new Tuple<ushort, ushort>(Convert.ToUInt16(fileStartYear), Convert.ToUInt16(fileEndYear));
                            _minMaxYears.Add(s, t);
                        }
                    }
                }
            }

            // The required files go through the same checks, but a missing or empty file is an
            // error, and missing years are reported only as a count.
            foreach (string dataFile in REQUIRED_FILES)
            {
                string s = string.Format(dataFile, (int)_dataType);
                string identifier = s.ToUpper();
                string fileName = s + ".csv";
                int fileStartYear = -1;
                int fileEndYear = -1;
                bool checksPassed = true;
                if (!File.Exists(Path.Combine(_inputDataPath, fileName)))
                {
                    ValidationDetails.AddError("FILE_NOT_FOUND_" + identifier, $"Required file {fileName} has not been found.");
                    checksPassed = false;
                }
                else
                {
                    var fileData = CSVUtilities.LoadDataTableFromCSVFile(Path.Combine(_inputDataPath, fileName), BindParameter(addErrorToValidationDetails, identifier).Invoke, true);

                    if (ValidationDetails.Errors.ContainsKey(("FILE_FORMAT_" + identifier)))
                        checksPassed = false;

                    fileData.Columns[0].ColumnName = "Year";
                    var riskCategories = fileData.Columns.Cast<DataColumn>().Select(dc => dc.ColumnName).Skip(1).ToList();

                    if (_riskCategories.Count == 0)
                    {
                        _riskCategories = riskCategories;
                    }
                    else
                    {
                        var hashSetA = new HashSet<string>(_riskCategories);                        
                        var checkRiskCategories = hashSetA.SetEquals(riskCategories);
                        if (!checkRiskCategories)
                        {
                            ValidationDetails.AddError("DIFFERENT_RISK_CATEGORIES_" + identifier, $"File {fileName} contains different risk categories than those found in the previously loaded csv files.");
                            checksPassed = false;
                        }
                    }

                    if (fileData.Columns.Count < 2)
                    {
                        ValidationDetails.AddError("WRONG_COLUMN_COUNT_" + identifier, $"File {fileName} contains fewer than two columns.");
                        checksPassed = false;
                    }

                    if (checksPassed)
                    {
                        var years = fileData.AsEnumerable().Select(x => Convert.ToInt32(x[0])).ToList();
                        var values = fileData.AsEnumerable().SelectMany(x => x.ItemArray.Skip(1)).Select(v => Convert.ToSingle(v)).ToList();
                        if (years.Count == 0)
                        {
                            ValidationDetails.AddError("FILE_EMPTY_" + identifier, $"Required file {fileName} contains no records.");
                            checksPassed = false;
                        }
                        else
                        {
                            fileStartYear = Math.Max(minYear, Convert.ToInt32(years.Min()));
                            fileEndYear = Math.Min(maxYear, Convert.ToInt32(years.Max()));

                            if (fileStartYear > fileEndYear)
                            {
                                ValidationDetails.AddError("YEARS_OUTSIDE_RANGE_" + identifier,
                                $"File {fileName} has start year and/or end year outside of range [{minYear}, {maxYear}].");
                                checksPassed = false;
                            }
                            else
                            {

                                // k indexes the skipped sequence, so years[k] is the year before
                                // v.
                                var checkIncreasingYears = years.Skip(1)
                                                                .Select((v, k) => v > years[k])
                                                                .All(v => v);
                                if (!checkIncreasingYears)
                                {
                                    ValidationDetails.AddError("YEARS_NOT_IN_ORDER_" + identifier, $"Years in file {fileName} are not in an increasing order.");
                                    checksPassed = false;
                                }

                                var missingYears = Enumerable.Range(fileStartYear, fileEndYear - fileStartYear + 1).Except(years).ToList();
                                if (missingYears.Count > 0)
                                    ValidationDetails.AddMessage("MISSING_YEARS_" + identifier, $"File {fileName} does not provide data for {missingYears.Count} year(s).");

                                var checkNonNegatives = values.All(v => v >= 0.0f);
                                if (!checkNonNegatives)
                                {
                                    ValidationDetails.AddError("NEGATIVE_COUNT_" + identifier, $"File {fileName} contains negative counts.");
                                    checksPassed = false;
                                }
                            }
                        }
                    }

                    if (checksPassed)
                    {
                        // The formatted key equals s, so it matches the optional files' naming.
                        _populationData.Add(string.Format(dataFile, (int)_dataType), fileData);
                        if (fileStartYear > -1 && fileEndYear > -1)
                        {
                            Tuple<ushort, ushort> t = new Tuple<ushort, ushort>(Convert.ToUInt16(fileStartYear), Convert.ToUInt16(fileEndYear));
                            _minMaxYears.Add(string.Format(dataFile, (int)_dataType), t);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a one-argument action that calls function with arg1 fixed; e.g. binding an
        /// identifier turns the (field, message) recorder into a message-only handler.
        /// </summary>
        private static Action<T2> BindParameter<T1, T2>(Action<T1, T2> function, T1 arg1)
        {
            return arg2 => function(arg1, arg2);
        }

        /// <summary>
        /// Copies the stored table so the stored data stays untouched. dataName must be one of
        /// DataNames, or the dictionary lookup throws KeyNotFoundException.
        /// </summary>
        public DataTable GetDataTableForRiskGroup(string dataName, HivSubModel riskGroupModel, bool allRiskCategories = false)
        {
            var dataTable = _populationData[dataName].Copy();

            List<string> riskCategories;
            // allRiskCategories takes every category of the risk group; otherwise only the
            // selected names are used.
            if (allRiskCategories)
                riskCategories = riskGroupModel.RiskGroup.RiskCategories.Select(riskCategory => riskCategory.Name).ToList();
            else
                riskCategories = riskGroupModel.RiskGroup.SelectedRiskCategoryNames;

            // With one category, that column is returned beside Year under its own name rather
            // than COUNT.
            if (riskCategories.Count > 1)
            {
                // Several categories are summed by an expression column (e.g. names A and B give
                // the expression A+B). Only Year and COUNT are then projected into a new table.
                var dc = dataTable.Columns.Add("COUNT", typeof(double), string.Join("+", riskCategories.ToArray()));
                dataTable = dataTable.DefaultView.ToTable(false, dataTable.Columns[0].ColumnName, dc.ColumnName);
            }
            else
                dataTable = dataTable.DefaultView.ToTable(false, dataTable.Columns[0].ColumnName, riskCategories[0]);

            return dataTable;
        }
    }
}
