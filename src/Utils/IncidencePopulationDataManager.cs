/*
 * Loads population CSV files from one folder and checks them against the model's year range in
 * Settings, recording errors and messages in the inherited ValidationDetails. The private
 * constructor, reached through LoadData, calls Validate; ValidateSelf then reads the required
 * files first and the optional ones after. Each file becomes a DataTable whose first column is
 * renamed Year, and the columns after it are compared with the first file's risk categories. A
 * file that passes every check is stored by name together with its year span clipped to the
 * settings range. GetDataTableForRiskGroup later reads a stored table and narrows it to Year plus
 * one count column.
 */
using HivModellingTool.Models;
using HivModellingTool.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;

namespace HivModellingTool.Utils
{
    public class IncidencePopulationDataManager : ValidationBase
    {
        /// <summary>
        /// A missing or failing required file is recorded as an error. Each name is used as the key
        /// in _populationData and _minMaxYears, and with ".csv" appended it is the file name.
        /// </summary>
        private readonly string[] REQUIRED_FILES = new string[] { "HIV", "HIVAIDS" };
        /// <summary>
        /// A missing optional file is recorded only as a message. An empty optional file still
        /// passes and is stored.
        /// </summary>
        private readonly string[] OPTIONAL_FILES = new string[] { "AIDS", "Dead",
            "HIV_CD4_1", "HIV_CD4_2", "HIV_CD4_3", "HIV_CD4_4" };
        private string _inputDataPath;

        /// <summary>
        /// Keyed by the names exactly as written in the two arrays, and holds only tables whose
        /// file passed every check.
        /// </summary>
        private Dictionary<string, DataTable> _populationData;
        /// <summary>
        /// Holds the file's years clipped to the settings range: with settings 1980–2020 and a file
        /// covering 1975–2010, the stored pair is (1980, 2010).
        /// </summary>
        private Dictionary<string, Tuple<ushort, ushort>> _minMaxYears;
        /// <summary>
        /// Taken from the first file read that has at least one column after Year, even if that
        /// file fails later checks. Every later file must have the same set.
        /// </summary>
        private List<string> _riskCategories;

        /// <summary>
        /// Validation runs inside the constructor, so the returned instance already holds the
        /// loaded data and the filled ValidationDetails.
        /// </summary>
        public static IncidencePopulationDataManager LoadData(string inputDataPath)
        {
            return new IncidencePopulationDataManager(inputDataPath);
        }
        public Dictionary<string, Tuple<ushort, ushort>> MinMaxYears { get { return _minMaxYears; } }
        public List<string> RiskCategories { get { return _riskCategories; } }
        /// <summary>
        /// Lists only files that passed validation.
        /// </summary>
        public string[] DataNames { get { return _populationData.Keys.ToArray(); } }

        /// <summary>
        /// Works on a copy, so the stored table is never changed. An unknown dataName throws from
        /// the dictionary lookup. An empty selection reaches the else branch, which indexes its
        /// first element.
        /// </summary>
        public DataTable GetDataTableForRiskGroup(string dataName, HivSubModel riskGroupModel)
        {
            var dataCopy = _populationData[dataName].Copy();
            var riskCategoriesSelected = riskGroupModel.RiskGroup.SelectedRiskCategoryNames;
            if (riskCategoriesSelected.Count > 1)
            {

                // For a selection of A and B this builds "[A]+[B]". The brackets let names with
                // spaces or symbols appear in a DataColumn expression.
                var sumExpression = string.Join("+", riskCategoriesSelected.Select(x => string.Format("[{0}]", x)));
                var countColumn = dataCopy.Columns.Add("COUNT", typeof(double), sumExpression);
                // With distinct set to false, every row is kept. The projection keeps Year and the
                // computed COUNT, and the COUNT values are copied into the new table as plain
                // data.
                dataCopy = dataCopy.DefaultView.ToTable(false, new string[] { dataCopy.Columns[0].ColumnName, countColumn.ColumnName });
            }
            else
            {
                // With one category, the column keeps that category's own name instead of COUNT.
                dataCopy = dataCopy.DefaultView.ToTable(false, new string[] {
                    dataCopy.Columns[0].ColumnName, riskCategoriesSelected[0] });
            }
            return dataCopy;
        }

        public Dictionary<string, DataTable> PopulationData { get { return _populationData; } }

        /// <summary>
        /// The collections must exist before Validate runs, because the checks add to them.
        /// </summary>
        private IncidencePopulationDataManager(string inputDataPath)
        {
            _inputDataPath = inputDataPath;
            _minMaxYears = new Dictionary<string, Tuple<ushort, ushort>>();
            _populationData = new Dictionary<string, DataTable>();
            _riskCategories = new List<string>();
            Validate();
        }

        protected override void ValidateSelf()
        {

            // read the settings for min and max year:
            var dynamicModelMinYear = Settings.Default.MinYear;
            var dynamicModelMaxYear = Settings.Default.MaxYear;

            // An unrooted path is recorded as an error, but loading still goes on with the path as
            // given.
            if (!Path.IsPathRooted(_inputDataPath))
            {
                ValidationDetails.AddError("PATH_NOT_ROOTED", "Input data path is not rooted (should start with a drive letter)");
            }

            // Every format error is keyed "FILE_FORMAT_" plus a name. The loop later looks up that
            // key to tell whether the CSV loader reported a problem for this file.
            Action<string, string> ActionTable = (fieldName, errorMessage) => this.ValidationDetails.AddError("FILE_FORMAT_" + fieldName, errorMessage);
            foreach (var dataName in REQUIRED_FILES)
            {
                var dataNameUpper = dataName.ToUpper();
                var csvFileName = (dataName + ".csv");

                int minYear = dynamicModelMinYear;
                int maxYear = dynamicModelMaxYear;
                var validationPassed = true;
                if (!File.Exists(Path.Combine(_inputDataPath, csvFileName)))
                {
                    ValidationDetails.AddError("FILE_NOT_FOUND_" + dataNameUpper, "Required file " + csvFileName + " has not been found.");
                    validationPassed = false;
                }
                else
                {
                    // BindParameter fixes the name to the upper-case data name, so the loader
                    // receives a callback that takes only the message.
                    var dataTable = CSVUtilities.LoadDataTableFromCSVFile(Path.Combine(_inputDataPath, csvFileName), BindParameter(ActionTable, dataNameUpper).Invoke, true);
                    if (ValidationDetails.Errors.ContainsKey("FILE_FORMAT_" + dataNameUpper)) {
                        validationPassed = false;
                    }
                    // This renaming happens even after a format error. Later code relies on the
                    // name Year when it selects column 0 by its name.
                    dataTable.Columns[0].ColumnName = "Year";
                    var riskCategories = dataTable.Columns.Cast<DataColumn>().Select(dc => dc.ColumnName).Skip(1).ToList();
                    if (_riskCategories.Count == 0)
                    {
                        _riskCategories = riskCategories;
                    }
                    else
                    {
                        // SetEquals ignores order and duplicates, so the test is for the same set
                        // of names and not a subset.
                        var isSubSet = new HashSet<string>(_riskCategories).SetEquals(riskCategories);
                        if (!isSubSet)
                        {
                            ValidationDetails.AddError("DIFFERENT_RISK_CATEGORIES_" + dataNameUpper, "File " + csvFileName + " contains different risk categories than those found in the previously loaded csv files.");
                            validationPassed = false;
                        }
                    }
                    // This check runs after the category comparison, so a file with only the Year
                    // column also leaves the category list empty.
                    if (dataTable.Columns.Count < 2)
                    {
                        ValidationDetails.AddError("WRONG_COLUMN_COUNT_" + dataNameUpper, "File " + csvFileName + " contains fewer than two columns.");
                        validationPassed = false;
                    }
                    if (validationPassed)
                    {
                        // Each row's first cell must convert to an integer year and its others to
                        // numbers; otherwise Convert throws instead of recording a validation
                        // entry.
                        var years = dataTable.AsEnumerable().Select(x => Convert.ToInt32(x[0])).ToList();
                        var counts = dataTable.AsEnumerable().SelectMany(x => x.ItemArray.Skip(1)).Select(v => Convert.ToSingle(v)).ToList();
                        if (years.Count == 0)
                        {
                            ValidationDetails.AddError("FILE_EMPTY_" + dataNameUpper, "Required file " + csvFileName + " contains no records.");
                            validationPassed = false;
                        }
                        else
                        {
                            // The file's span is intersected with the settings range. For settings
                            // 1980–2020 and file years 1990–2025, the result is 1990–2020.
                            minYear = Math.Max(minYear, years.Min());
                            maxYear = Math.Min(maxYear, years.Max());
                            // A file lying wholly outside the range, such as 1950–1970 against
                            // 1980–2020, leaves min above max.
                            if (minYear > maxYear)
                            {
                                ValidationDetails.AddError("YEARS_OUTSIDE_RANGE_" + dataNameUpper, "File " + csvFileName + " has start year and/or end year outside of range [" + dynamicModelMinYear + ", " + dynamicModelMaxYear + "].");
                                validationPassed = false;
                            }
                            else
                            {
                                // The i-th element after Skip(1) is compared with years[i], its
                                // predecessor. The test needs a strict increase, so [1990, 1991,
                                // 1991] fails.
                                var isSorted = years.Skip(1).Select((v, i) => v > years[i]).All(v => v);
                                if (!isSorted)
                                {
                                    ValidationDetails.AddError("YEARS_NOT_IN_ORDER_" + dataNameUpper, "Years in file " + csvFileName + " are not in an increasing order.");
                                    validationPassed = false;
                                }
                                // Gaps are counted only inside the clipped range. Range 1990–1995
                                // with years 1990, 1991, 1994 and 1995 gives two missing years.
                                // This produces a message, not an error.
                                var missingYears = Enumerable.Range(minYear, maxYear - minYear + 1).Except(years).ToList();
                                if (missingYears.Count > 0)
                                {
                                    ValidationDetails.AddMessage("MISSING_YEARS_" + dataNameUpper, "File " + csvFileName + " does not provide data for " + missingYears.Count + " year(s).");
                                }
                                // Every risk category column is checked for negative values.
                                var valuesNonNegativeAndComplete = counts.All(v => v >= 0);
                                if (!valuesNonNegativeAndComplete)
                                {
                                    ValidationDetails.AddError("NEGATIVE_COUNT_" + dataNameUpper, "File " + csvFileName + " contains negative counts.");
                                    validationPassed = false;
                                }
                            }
                        }
                    }
                    if (validationPassed)
                    {
                        _populationData.Add(dataName, dataTable);
                        // Stores the clipped range rather than the file's own first and last
                        // years.
                        var minMaxYear = new Tuple<ushort, ushort>(Convert.ToUInt16(minYear), Convert.ToUInt16(maxYear));
                        _minMaxYears.Add(dataName, minMaxYear);
                    }
                }
            }
            // Repeats the required-file checks. A missing file and an empty file produce messages
            // only.
            foreach (var dataName in OPTIONAL_FILES)
            {
                var dataNameUpper = dataName.ToUpper();
                var csvFileName = (dataName + ".csv");

                int minYear = dynamicModelMinYear;
                int maxYear = dynamicModelMaxYear;
                var validationPassed = true;
                if (!File.Exists(Path.Combine(_inputDataPath, csvFileName)))
                {
                    ValidationDetails.AddMessage("FILE_NOT_FOUND_" + dataNameUpper, "Optional file " + csvFileName + " has not been found.");
                    validationPassed = false;
                }
                else
                {
                    var dataTable = CSVUtilities.LoadDataTableFromCSVFile(Path.Combine(_inputDataPath, csvFileName), BindParameter(ActionTable, dataNameUpper).Invoke, true);
                    if (ValidationDetails.Errors.ContainsKey("FILE_FORMAT_" + dataNameUpper)) {
                        validationPassed = false;
                    }
                    dataTable.Columns[0].ColumnName = "Year";
                    var riskCategories = dataTable.Columns.Cast<DataColumn>().Select(dc => dc.ColumnName).Skip(1).ToList();
                    if (_riskCategories.Count == 0)
                    {
                        _riskCategories = riskCategories;
                    }
                    else
                    {
                        var isSubSet = new HashSet<string>(_riskCategories).SetEquals(riskCategories);
                        if (!isSubSet)
                        {
                            ValidationDetails.AddError("DIFFERENT_RISK_CATEGORIES_" + dataNameUpper, "File " + csvFileName + " contains different risk categories than those found in the previously loaded csv files.");
                            validationPassed = false;
                        }
                    }
                    if (dataTable.Columns.Count < 2)
                    {
                        ValidationDetails.AddError("WRONG_COLUMN_COUNT_" + dataNameUpper, "File " + csvFileName + " contains fewer than two columns.");
                        validationPassed = false;
                    }
                    if (validationPassed)
                    {
                        var years = dataTable.AsEnumerable().Select(x => Convert.ToInt32(x[0])).ToList();
                        var counts = dataTable.AsEnumerable().SelectMany(x => x.ItemArray.Skip(1)).Select(v => Convert.ToSingle(v)).ToList();
                        if (years.Count == 0)
                        {
                            ValidationDetails.AddMessage("FILE_EMPTY_" + dataNameUpper, "Optional file " + csvFileName + " contains no records.");
							// The empty table is still stored, with a one-year range at the
							// settings minimum, for example (1980, 1980).
							minYear = dynamicModelMinYear;
							maxYear = dynamicModelMinYear;
                        }
                        else
                        {
							minYear = Math.Max(minYear, years.Min());
							maxYear = Math.Min(maxYear, years.Max());
							// A range that does not overlap is recorded as an error, as for required
							// files.
							if (minYear > maxYear)
							{
								ValidationDetails.AddError("YEARS_OUTSIDE_RANGE_" + dataNameUpper, "File " + csvFileName + " has start year and/or end year outside of range [" + dynamicModelMinYear + ", " + dynamicModelMaxYear + "].");
								validationPassed = false;
							}
							else
							{
								var isSorted = years.Skip(1).Select((v, i) => v > years[i]).All(v => v);
								if (!isSorted)
								{
									ValidationDetails.AddError("YEARS_NOT_IN_ORDER_" + dataNameUpper, "Years in file " + csvFileName + " are not in an increasing order.");
									validationPassed = false;
								}
								// As with required files, years outside the clipped range are
								// never counted as missing.
								var missingYears = Enumerable.Range(minYear, maxYear - minYear + 1).Except(years).ToList();
								if (missingYears.Count > 0)
								{
									ValidationDetails.AddMessage("MISSING_YEARS_" + dataNameUpper, "File " + csvFileName + " does not provide data for year(s) " +
										missingYears.Count + ". Missing data for those years will be initialised to 0.");
								}
								var valuesNonNegativeAndComplete = counts.All(v => v >= 0);
								if (!valuesNonNegativeAndComplete)
								{
									ValidationDetails.AddError("NEGATIVE_COUNT_" + dataNameUpper, "File " + csvFileName + " contains negative counts.");
									validationPassed = false;
								}
							}
						}
                    }
                    if (validationPassed)
                    {
                        _populationData.Add(dataName, dataTable);
                        var minMaxYear = new Tuple<ushort, ushort>(Convert.ToUInt16(minYear), Convert.ToUInt16(maxYear));
                        _minMaxYears.Add(dataName, minMaxYear);
                    }
                }
            }

            // Applies only when AIDS.csv passed validation. Its stored end year is capped at 1995
            // and its start year is kept. The file's rows themselves are not trimmed.
            if(_minMaxYears.ContainsKey("AIDS"))
            {
                var aidsMin = _minMaxYears["AIDS"].Item1;
                var aidsMax = _minMaxYears["AIDS"].Item2;
                if(aidsMax > 1995)
                {
                    ValidationDetails.AddMessage("AIDS_END_YEAR",
                        "AIDS.csv : Data after 1995 are likely to be affected by the availability of combination treatment. Therefore, the end year for the use of this data will be 1995.");
                    // The pair is replaced by removing the entry and adding a new one. Adding
                    // alone would throw, because the key already exists.
                    _minMaxYears.Remove("AIDS");
                    _minMaxYears.Add("AIDS", new Tuple<ushort, ushort>(aidsMin, 1995));
                }
            }
        }

        /// <summary>
        /// Partially applies the first argument. BindParameter(ActionTable, "HIV") returns msg
        /// =&gt; ActionTable("HIV", msg), which records the error under FILE_FORMAT_HIV.
        /// </summary>
        private static Action<T2> BindParameter<T1, T2>(Action<T1, T2> function, T1 arg1)
        {
            return b => function(arg1, b);
        }
    }
}
