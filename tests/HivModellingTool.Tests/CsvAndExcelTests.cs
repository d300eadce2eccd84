/*
 * Checks the file helpers that move tables in and out of the tool. Each CSV test writes a small
 * file into a throwaway folder and loads it with CSVUtilities.LoadDataTableFromCSVFile. The tests
 * then check how the separator and decimal mark are detected, how Version and Timestamp columns
 * are dropped, and how bad rows are reported. One test writes a table with SaveDataTableToCSV and
 * reads it back. The Excel test builds a workbook, exports a table into it with
 * ExcelApi.ExportData and reopens it to inspect the cells.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using HivModellingTool.Utils;
using OfficeOpenXml;
using Xunit;

namespace HivModellingTool.Tests
{
    public class CsvUtilitiesTests
    {
        [Fact]
        public void ReadsSemicolonListsWithCommaDecimals()
        {
            using (var folder = new TempFolder())
            {
                // The list separator is a semicolon and the decimal mark is a comma, so "1,5" must
                // load as 1.5. The Version and Timestamp columns are left out of the loaded table.
                string file = folder.Write("data.csv", "year;N_HIV;Version;Timestamp", "1990;1,5;v1;t1", "1991;;v1;t1");

                var table = CSVUtilities.LoadDataTableFromCSVFile(file);

                Assert.Equal(new[] { "year", "N_HIV" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(1.5, table.Rows[0]["N_HIV"]);
                // A blank cell is read as 0.
                Assert.Equal(0.0, table.Rows[1]["N_HIV"]);
            }
        }

        [Fact]
        public void ReportsRowsThatDoNotMatchTheHeader()
        {
            using (var folder = new TempFolder())
            {
                // The last row has one item against a two-column header.
                string file = folder.Write("data.csv", "year,count", "1990,1", "1991");
                var errors = new List<string>();

                var table = CSVUtilities.LoadDataTableFromCSVFile(file, errors.Add);

                Assert.Single(errors);
                Assert.Contains("different number of items", errors[0]);
                // That row is reported through the callback once and is left out of the table, so
                // only the 1990 row remains.
                Assert.Equal(1, table.Rows.Count);
            }
        }

        [Fact]
        public void SkippedVersionAndTimestampColumnsLeaveTheOthersInPlace()
        {
            using (var folder = new TempFolder())
            {
                // Version and Timestamp sit between data columns. Values must still land under
                // their own headers: 2.5 under N_HIV and 7 under N_AIDS, not shifted by the
                // dropped columns.
                string file = folder.Write("data.csv", "year,Version,N_HIV,Timestamp,N_AIDS", "1990,v1,2.5,t1,7");
                var errors = new List<string>();

                var table = CSVUtilities.LoadDataTableFromCSVFile(file, errors.Add);

                Assert.Empty(errors);
                Assert.Equal(2.5, table.Rows[0]["N_HIV"]);
                Assert.Equal(7.0, table.Rows[0]["N_AIDS"]);
            }
        }

        [Fact]
        public void SpacesInColumnNamesDoNotMakeSpaceTheListSeparator()
        {
            using (var folder = new TempFolder())
            {
                // The headers contain spaces as well as commas, and the comma must still be picked
                // as the separator.
                string file = folder.Write("data.csv", "Year of diagnosis,Number of cases", "1990,5");

                var table = CSVUtilities.LoadDataTableFromCSVFile(file);

                Assert.Equal(new[] { "Year of diagnosis", "Number of cases" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(5.0, table.Rows[0]["Number of cases"]);
            }
        }

        [Fact]
        public void SavedResultsCarryTheUserSeparatorsVersionAndTimestamp()
        {
            using (var folder = new TempFolder())
            {
                var table = new DataTable();
                table.Columns.Add("year", typeof(double));
                table.Columns.Add("N_Inf_M", typeof(double));
                table.Rows.Add(1990.0, 12.25);
                // The "out" subfolder does not exist yet, and the save is expected to create it.
                string file = Path.Combine(folder.Path, "out", "Result_main.csv");

                // The arguments are the list separator ";" and the decimal mark ",", so 12.25 is
                // written as "12,25". The version and timestamp texts are appended to every row.
                table.SaveDataTableToCSV(file, ";", ",", "HIV Modelling Tool v.1.0.0", "2020/01/02 03:04:05");

                Assert.Equal(new[] { "year;N_Inf_M;Version;Timestamp", "1990;12,25;HIV Modelling Tool v.1.0.0;2020/01/02 03:04:05" }, File.ReadAllLines(file));
                // Passing false keeps the Version and Timestamp columns, which is why Timestamp
                // can be read back below.
                var readBack = CSVUtilities.LoadDataTableFromCSVFile(file, null, false);
                Assert.Equal(12.25, readBack.Rows[0]["N_Inf_M"]);
                Assert.Equal("2020/01/02 03:04:05", readBack.Rows[0]["Timestamp"]);
            }
        }
    }

    public class ExcelApiTests
    {
        [Fact]
        public void WritesDataAndMetaInfoAndKeepsOtherSheets()
        {
            using (var folder = new TempFolder())
            {
                var file = new FileInfo(Path.Combine(folder.Path, "template.xlsx"));
                // The template has a CHARTS sheet that must survive the export and a DATA sheet
                // holding an old value at Z9.
                using (var package = new ExcelPackage(file))
                {
                    package.Workbook.Worksheets.Add("CHARTS").Cells["A1"].Value = "kept";
                    package.Workbook.Worksheets.Add("DATA").Cells["Z9"].Value = "stale";
                    package.Save();
                }
                var table = new DataTable();
                table.Columns.Add("year", typeof(double));
                table.Rows.Add(1990.0);

                ExcelApi.ExportData(file.FullName, table, "Tool v.1", "2020/01/02");

                using (var package = new ExcelPackage(file))
                {
                    var sheets = package.Workbook.Worksheets;
                    Assert.Equal("kept", sheets["CHARTS"].Cells["A1"].Value);
                    Assert.Equal("year", sheets["DATA"].Cells["A1"].Value);
                    Assert.Equal(1990.0, sheets["DATA"].Cells["A2"].Value);
                    // DATA is cleared before writing, so the old Z9 value is gone, while the
                    // header lands in A1 and the first row in A2.
                    Assert.Null(sheets["DATA"].Cells["Z9"].Value);
                    Assert.Equal("Tool v.1", sheets["META INFO"].Cells["B1"].Value);
                    Assert.Equal("2020/01/02", sheets["META INFO"].Cells["B2"].Value);
                }
            }
        }
    }
}
