using System.IO;
using OfficeOpenXml;
using System.Data;
using System.Collections.Generic;

namespace HivModellingTool.Utils
{
    /// <summary>
    /// This class provides functions to write the results of iterations
    /// into input templates of incidence model.
    /// </summary>
    public static class ExcelApi
    {
        #region Public Static Methods

        /// <summary>
        /// This function exports data to a worksheet of Excel.
        /// </summary>
        /// <param name="fileName">
        /// It indicates the path of an Excel file to export to.</param>
        /// <param name="dt">It holds the data to export.</param>
        public static void ExportData(string fileName, DataTable dt, string versionString = "", string timeStamp = "")
        {
            #region Write the results on the  Excel file.
            // If the file does not exist, EPPlus starts a new package and Save creates it; an
            // existing workbook keeps its other sheets.
            FileInfo file = new FileInfo(fileName);
            try
            {
                // Any IOException here, including a file held open by Excel, is surfaced as
                // ExcelTemplLockedException with the original exception dropped.
                using (ExcelPackage package = new ExcelPackage(file))
                {
                    // Add a new worksheet
                    var worksheetColl = package.Workbook.Worksheets.GetEnumerator();
                    List<string> worksheetsName = new List<string>();

                    // Existing sheet names are gathered first so DATA and META INFO are added only
                    // when absent; adding a duplicate name would throw.
                    while(worksheetColl.MoveNext())
                    {
                        ExcelWorksheet sheet = worksheetColl.Current;
                        worksheetsName.Add(sheet.Name);
                    }

                    if(!worksheetsName.Contains("DATA"))
                    {
                        package.Workbook.Worksheets.Add("DATA");
                    }

                    if(!worksheetsName.Contains("META INFO"))
                    {
                        package.Workbook.Worksheets.Add("META INFO");
                    }

                    // Both sheets are cleared before writing, so an export over a copied template
                    // or an earlier run leaves no stale rows behind.
                    ExcelWorksheet ws = package.Workbook.Worksheets["DATA"];

                    // Clear existing data
                    ws.Cells.Clear();

                    // You can load a DataTable right into Excel.
                    // You can also Load a List, a Collection or an IEnumerable and specify properties/columns to export,
                    // similar to how GridView works.

                    // This means we can easily create multiple records with this one statement
                    ws.Cells["A1"].LoadFromDataTable(dt, true);


                    // Write meta information to the separate worksheet
                    ExcelWorksheet metaWs = package.Workbook.Worksheets["META INFO"];
                    // Metadata goes on its own sheet so the DATA sheet stays a plain table with
                    // the header in row 1.
                    metaWs.Cells.Clear();

                    metaWs.Cells["A1"].Value = "Tool version";
                    metaWs.Cells["B1"].Value = versionString;

                    metaWs.Cells["A2"].Value = "Exported on";
                    metaWs.Cells["B2"].Value = timeStamp;


                    // You save the file.
                    package.Save();
                }
            }
            catch(IOException)
            {
                // Rethrow with customized exception.
                throw new ExcelTemplLockedException();
            }
            #endregion
        }
        #endregion
    }
}
