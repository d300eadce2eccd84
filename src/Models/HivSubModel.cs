/*
 * Loads one risk group's saved model results from CSV files in an output folder and turns them
 * into tables, per-chart views and plot models for the interface to bind to. The constructor links
 * the object to its parent model and risk group. For a current-format project it then calls
 * CreateOutputTablesAndCharts, which reads up to five files named after the risk group and sets
 * the run and results flags. That method then calls UpdateTables, which rebuilds the per-chart
 * DataViews, and UpdatePlots, which rebuilds the plot models. Those views are copies of columns,
 * so new data shows in them only after another pass through UpdateTables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;
using HivModellingTool.Utils;
using HivModellingTool.Properties;
using OxyPlot;

namespace HivModellingTool.Models
{
    /// <summary>
    /// Holds the results state for a single risk group. All year-based tables built here use year
    /// as their primary key, so every loaded file must have one row per year in the rows that are
    /// kept.
    /// </summary>
    public class HivSubModel : ValidationBase
    {
        /// <summary>
        /// Receives HasChanged whenever the risk group changes, and supplies the default fit start
        /// year and the output folder used on construction.
        /// </summary>
        private HivModel _parent;
        /// <summary>
        /// Supplies Name, which prefixes every result file name, and CreatedByDefault.
        /// </summary>
        private RiskGroupModel _riskGroup;

        /// <summary>
        /// Plot models are assigned only by UpdatePlots or the setters, so they stay null until
        /// CreateOutputTablesAndCharts has run.
        /// </summary>
        private HivPlotModel _HIVDiagnosesPlotModel;
        private PlotModel _CD4Counts1PlotModel;
        private PlotModel _CD4Counts2PlotModel;
        private PlotModel _CD4Counts3PlotModel;
        private PlotModel _CD4Counts4PlotModel;
        private PlotModel _AIDSCasesCountPlotModel;
        private PlotModel _HIVAIDSCasesCountPlotModel;
        private PlotModel _NumHIVInfPlotModel;
        private PlotModel _TimeToDiagnosisPlotModel;
        private PlotModel _AvgTimeToDiagnosisPlotModel;
        private PlotModel _TotNumHIVInfPlotModel;
        private PlotModel _PropUndiagPlotModel;
        private PlotModel _London200PlotModel;
        private PlotModel _London350PlotModel;

        /// <summary>
        /// Each per-chart view is the DefaultView of a column copy built in UpdateTables. The
        /// incidence-based ones are only reassigned while IncidenceHasResults is true, so otherwise
        /// they keep their earlier value, which is null on the first load.
        /// </summary>
        private DataView _HIVDiagnosesDataView;
        private DataView _CD4Counts1DataView;
        private DataView _CD4Counts2DataView;
        private DataView _CD4Counts3DataView;
        private DataView _CD4Counts4DataView;
        private DataView _AIDSCasesCountDataView;
        private DataView _HIVAIDSCasesCountDataView;
        private DataView _NumHIVInfDataView;
        private DataView _TimeToDiagnosisDataView;
        private DataView _AvgTimeToDiagnosisDataView;
        private DataView _TotNumHIVInfDataView;
        private DataView _PropUndiagDataView;
        private DataView _London200DataView;
        private DataView _London350DataView;

        /// <summary>
        /// The incidence and London views are refreshed only in UpdateTables. The
        /// ConfIntervalsTable and GoodnessOfFitTable setters refresh their own views as they
        /// assign.
        /// </summary>
        private DataTable _incidenceOutputTable;
        private DataView _incidenceOutputTableView;
        private DataTable _londonType1OutputTable;
        private DataView _londonType1OutputTableView;
        private DataTable _londonType2OutputTable;
        private DataView _londonType2OutputTableView;
        /// <summary>
        /// The constructor does not create this table; only CreateOutputTablesAndCharts or the
        /// setter assigns it.
        /// </summary>
        private DataTable _confIntervalsTable;
        private DataView _confIntervalsTableView;
        private DataTable _goodnessOfFitTable;
        private DataView _goodnessOfFitTableView;

        /// <summary>
        /// In this file only RunVersion and RunEndTime are filled, both from the main result file.
        /// The other run fields are set through their properties.
        /// </summary>
        private string _runLog;
        private int _runCurrentIteration;
        private DateTime _runStartTime;
        private DateTime _runEndTime;
        private TimeSpan _runElapsedTime;
        private string _runVersion;
        /// <summary>
        /// Never left at 0 by the constructor, because 0 is replaced by the parent's default year.
        /// </summary>
        private UInt16 _runIncidenceModelFitMinYear;

        /// <summary>
        /// Each HasRun and HasResults pair is set together in CreateOutputTablesAndCharts, both
        /// true or both false.
        /// </summary>
        private bool _incidenceHasRun;
        private bool _incidenceHasResults;
        private bool _londonType1HasRun;
        private bool _londonType1HasResults;
        private bool _londonType2HasRun;
        private bool _londonType2HasResults;
        private bool _runCancelled;

        private bool _isSelected;

        /// <summary>
        /// Creates empty output tables with their default views. When currentFileVersion is false
        /// nothing is loaded, so the plot models, per-chart views and ConfIntervalsTable stay null
        /// until CreateOutputTablesAndCharts is called. For example, a finMinYear of 2005 is stored
        /// as given.
        /// </summary>
        public HivSubModel(RiskGroupModel riskGroup, HivModel parent, bool currentFileVersion, UInt16 finMinYear = 0)
        {
            _parent = parent;
            _riskGroup = riskGroup;
            // Any property change on the risk group, whatever its name, marks the parent as
            // changed.
            _riskGroup.PropertyChanged += _riskGroup_PropertyChanged;

            _runLog = string.Empty;
            _runCurrentIteration = 0;
            _runElapsedTime = TimeSpan.Zero;
            // A minimum year of 0 means the parent's default is used.
            if (finMinYear == 0)
            {
                _runIncidenceModelFitMinYear = parent.GetDefaultFitMinYear();
            }
            else
            {
                _runIncidenceModelFitMinYear = finMinYear;
            }

            _incidenceOutputTable = new DataTable();
            // This view belongs to this table instance. Replacing the table through
            // IncidenceOutputTable does not move the view until UpdateTables runs.
            _incidenceOutputTableView = _incidenceOutputTable.DefaultView;

            _goodnessOfFitTable = new DataTable();
            _goodnessOfFitTableView = _goodnessOfFitTable.DefaultView;

            _londonType1OutputTable = new DataTable();
            _londonType1OutputTableView = _londonType1OutputTable.DefaultView;

            _londonType2OutputTable = new DataTable();
            _londonType2OutputTableView = _londonType2OutputTable.DefaultView;

            _incidenceHasRun = false;
            _incidenceHasResults = false;

            if (currentFileVersion)
            {
                // Files that exist replace the empty tables just created. Files that are missing
                // leave those empty tables in place with the flags false.
                CreateOutputTablesAndCharts(parent.AbsoluteOutputResultsPath);
            }
        }

        /// <summary>
        /// Ignores both the sender and the property name, so every change counts.
        /// </summary>
        void _riskGroup_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            _parent.HasChanged = true;
        }

        public HivModel Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Prefix for the five result files. For example, the name "GroupA" looks for
        /// "GroupA_Result_main.csv" in the given folder.
        /// </summary>
        public string Name
        {
            get { return _riskGroup.Name; }
        }

        public RiskGroupModel RiskGroup
        {
            get { return _riskGroup; }
        }

        /// <summary>
        /// Handles four independent sections: confidence intervals, main results with bootstrap
        /// parameters (both files are needed), London type 1 and London type 2. A missing
        /// confidence-interval file yields an empty table. A missing main or London file only
        /// clears the matching flags and leaves the previous table in place, which UpdateTables
        /// then ignores.
        /// </summary>
        public void CreateOutputTablesAndCharts(string dataPath)
        {
            string resultMainFilename = Path.Combine(dataPath, Name + "_Result_main.csv");
            string paramBsFilename = Path.Combine(dataPath, Name + "_Param_BS.csv");
            string type1Filename = Path.Combine(dataPath, Name + "_Result_LM_1.csv");
            string type2Filename = Path.Combine(dataPath, Name + "_Result_LM_2.csv");
            string confIntervalsFilename = Path.Combine(dataPath, Name + "_Result_main_ConfIntervals.csv");

            // load if exists
            if (File.Exists(confIntervalsFilename))
            {
                // Both source columns of each expression below must exist in the file, or
                // assigning the expression throws.
                DataTable confIntervals = CSVUtilities.LoadDataTableFromCSVFile(confIntervalsFilename, null, true);
                // The computed bounds add CD4 bands 3 and 4. A DBNull in either source gives
                // DBNull in the sum.
                confIntervals.Columns.Add("N_Und_CD4_3p4_M_LB", typeof(double));
                confIntervals.Columns["N_Und_CD4_3p4_M_LB"].Expression = "N_Und_CD4_3_M_LB + N_Und_CD4_4_M_LB";
                confIntervals.Columns.Add("N_Und_CD4_3p4_M_UB", typeof(double));
                confIntervals.Columns["N_Und_CD4_3p4_M_UB"].Expression = "N_Und_CD4_3_M_UB + N_Und_CD4_4_M_UB";
                // filter max run
                DataView dv = confIntervals.DefaultView;
                // An aggregate filter keeps only the rows of the highest run. For example, with
                // runs 0 to 3 only run 3 remains. ToTable copies those visible rows into a new
                // table.
                dv.RowFilter = "run = MAX([run])";
                ConfIntervalsTable = dv.ToTable();
                // put it into the proper order by setting the year as the primary key
                if (ConfIntervalsTable.Columns.Contains("year"))
                {
                    // Assigning the key throws if the kept rows repeat a year or have a null year.
                    ConfIntervalsTable.PrimaryKey = new DataColumn[] { ConfIntervalsTable.Columns["year"] };
                }
            }
            else
            {
                // A table with no columns, so merging it in GetMergedResultsTable adds nothing.
                ConfIntervalsTable = new DataTable();
            }

            if (File.Exists(resultMainFilename) && File.Exists(paramBsFilename))
            {
                DataTable resultMain = CSVUtilities.LoadDataTableFromCSVFile(resultMainFilename, null, false);
                // The version is read as the single distinct value of the Version column.
                RunVersion = GenericUtils.GetDistinctValueFromColumn(ref resultMain, "Version");
                // DateTime.Parse uses the current culture and throws FormatException if the
                // Timestamp text is not a date.
                RunEndTime = DateTime.Parse(GenericUtils.GetDistinctValueFromColumn(ref resultMain, "Timestamp"));

                // get rid of the "run" column if it exists
                var dt = resultMain.AsEnumerable()
                    .Where(row => row.Field<double>("run").Equals(0.0D))
                    .Select(row => new
                    {
                        year = row.Field<double>("year"),
                        N_HIV_D = row.Field<double>("N_HIV_D"),
                        N_HIV_Obs_M = row.Field<double>("N_HIV_Obs_M"),
                        N_CD4_1_D = row.Field<double>("N_CD4_1_D"),
                        N_CD4_2_D = row.Field<double>("N_CD4_2_D"),
                        N_CD4_3_D = row.Field<double>("N_CD4_3_D"),
                        N_CD4_4_D = row.Field<double>("N_CD4_4_D"),
                        N_CD4_1_Obs_M = row.Field<double>("N_CD4_1_Obs_M"),
                        N_CD4_2_Obs_M = row.Field<double>("N_CD4_2_Obs_M"),
                        N_CD4_3_Obs_M = row.Field<double>("N_CD4_3_Obs_M"),
                        N_CD4_4_Obs_M = row.Field<double>("N_CD4_4_Obs_M"),
                        N_AIDS_D = row.Field<double>("N_AIDS_D"),
                        N_AIDS_M = row.Field<double>("N_AIDS_M"),
                        N_HIVAIDS_D = row.Field<double>("N_HIVAIDS_D"),
                        N_HIVAIDS_Obs_M = row.Field<double>("N_HIVAIDS_Obs_M"),
                        N_Inf_M = row.Field<double>("N_Inf_M"),
                        t_diag = row.Field<double>("t_diag"),
                        t_diag_p50 = row.Field<double>("t_diag_p50"),
                        t_diag_p25 = row.Field<double>("t_diag_p25"),
                        t_diag_p75 = row.Field<double>("t_diag_p75"),
                        D_Avg_Time = row.Field<double>("D_Avg_Time"),
                        N_Alive = row.Field<double>("N_Alive"),
                        N_Alive_Diag_M = row.Field<double>("N_Alive_Diag_M"),
                        N_Und = row.Field<double>("N_Und"),
                        N_Und_Alive_p = row.Field<double>("N_Und_Alive_p"),
                        N_Und_CD4_3_M = row.Field<double>("N_Und_CD4_3_M"),
                        N_Und_CD4_4_M = row.Field<double>("N_Und_CD4_4_M")
                    });

                // The query above keeps only rows whose run is 0 and projects a fixed list of
                // columns. Other runs and any unlisted column, run included, are dropped. The
                // query is deferred, so it is evaluated here. At that point every listed column
                // must exist and hold a non-null double, or Field<double> throws.
                DataTable mainResults = dt.CopyToDataTable("MainResults");
                mainResults.Columns.Add("N_Und_CD4_3p4_M", typeof(double));
                // UpdateTables reads this computed column to build the London 350 view.
                mainResults.Columns["N_Und_CD4_3p4_M"].Expression = "N_Und_CD4_3_M + N_Und_CD4_4_M";

                // put it into the proper order by setting the year as the primary key
                if (mainResults.Columns.Contains("year"))
                {
                    mainResults.PrimaryKey = new DataColumn[] { mainResults.Columns["year"] };
                }

                // Only the first row of this file is read.
                DataTable paramBsResults = CSVUtilities.LoadDataTableFromCSVFile(paramBsFilename, null, true);

                DataTable goodnessOfFit = new DataTable();
                goodnessOfFit.Columns.Add("DataItem", typeof(string));
                goodnessOfFit.Columns.Add("Deviance", typeof(double));
                goodnessOfFit.Columns.Add("Observations", typeof(double));
                // With no rows in the parameter file, the goodness-of-fit table ends up holding
                // only the Total row with 0 and 0.
                if (paramBsResults.Rows.Count > 0)
                {
                    foreach (string columnName in _gofColumnNames.Keys)
                    {
                        // For each key the deviance comes from the column of that name and the
                        // observations from the same name with N_ in front. For example, LL_CD4_1
                        // reads LL_CD4_1 and N_LL_CD4_1, labelled "HIV diagnoses, CD4 >= 500".
                        goodnessOfFit.Rows.Add(
                            _gofColumnNames[columnName],
                            paramBsResults.Rows[0].Field<double>(columnName),
                            paramBsResults.Rows[0].Field<double>("N_" + columnName));
                    }
                }

                // Totals are computed before the "Total" row is added, so that row is not counted
                // in its own sum. A sum over no rows is DBNull and gives 0.
                double totalDeviance = goodnessOfFit.Compute("SUM(Deviance)", string.Empty) as double? ?? 0;
                double totalObservations = goodnessOfFit.Compute("SUM(Observations)", string.Empty) as double? ?? 0;
                // For example, deviances of 12.5 and 7.5 give a Total row with deviance 20.
                goodnessOfFit.Rows.Add(
                    "Total",
                    totalDeviance,
                    totalObservations);

                // The incidence view is not updated by this setter; UpdateTables at the end of
                // this method does it. The GoodnessOfFitTable setter refreshes its own view.
                IncidenceOutputTable = mainResults;
                GoodnessOfFitTable = goodnessOfFit;

                IncidenceHasRun = true;
                IncidenceHasResults = true;
            }
            else
            {
                // The previous IncidenceOutputTable stays, but with the flags false UpdateTables
                // does not read it.
                IncidenceHasRun = false;
                IncidenceHasResults = false;
            }

            if (File.Exists(type1Filename))
            {
                DataTable dt = CSVUtilities.LoadDataTableFromCSVFile(type1Filename, null, true);
                // The view exists only to call ToTable. ToTable copies year plus the N_200 and
                // N_350 estimates with their lcl and ucl bounds, and throws if any of the seven
                // columns is missing.
                DataView dv = dt.DefaultView;
                // get rid of the first column
                dt = dv.ToTable("LondonType1Results", false, new string[] { "year", "N_200_ALL_M", "N_200_ALL_M_lcl", "N_200_ALL_M_ucl", "N_350_ALL_M", "N_350_ALL_M_lcl", "N_350_ALL_M_ucl" });
                // put it into the proper order by setting the year as the primary key
                if (dt.Columns.Contains("year"))
                {
                    // Year must be unique and non-null for the key assignment to succeed.
                    dt.PrimaryKey = new DataColumn[] { dt.Columns["year"] };
                }

                LondonType1OutputTable = dt;
                LondonType1HasResults = true;
                LondonType1HasRun = true;
            }
            else
            {
                // The previous LondonType1OutputTable is kept; the false flags stop UpdateTables
                // from using it.
                LondonType1HasResults = false;
                LondonType1HasRun = false;
            }

            if (File.Exists(type2Filename))
            {
                // Same steps as type 1, into a table named LondonType2Results.
                DataTable dt = CSVUtilities.LoadDataTableFromCSVFile(type2Filename, null, true);
                DataView dv = dt.DefaultView;
                // get rid of the first column
                dt = dv.ToTable("LondonType2Results", false, new string[] { "year", "N_200_ALL_M", "N_200_ALL_M_lcl", "N_200_ALL_M_ucl", "N_350_ALL_M", "N_350_ALL_M_lcl", "N_350_ALL_M_ucl" });
                // put it into the proper order by setting the year as the primary key
                if (dt.Columns.Contains("year"))
                {
                    dt.PrimaryKey = new DataColumn[] { dt.Columns["year"] };
                }

                LondonType2OutputTable = dt;
                LondonType2HasResults = true;
                LondonType2HasRun = true;
            }
            else
            {
                // As with type 1, the previous LondonType2OutputTable is kept but ignored while
                // the flags are false.
                LondonType2HasResults = false;
                LondonType2HasRun = false;
            }

            // UpdateTables must run first, because it repoints the view fields to the tables just
            // assigned and rebuilds the per-chart views. Only then are the plot models rebuilt
            // from this instance.
            UpdateTables();
            UpdatePlots();
        }

        /// <summary>
        /// Builds a new table from the incidence results followed by the confidence intervals. The
        /// source tables are only read. The run column can only come from the confidence intervals,
        /// since the incidence projection already dropped it.
        /// </summary>
        public DataTable GetMergedResultsTable()
        {
            DataTable table = new DataTable("OutputResults");
            // BeginLoadData suspends notifications, index upkeep and constraint checks until
            // EndLoadData.
            table.BeginLoadData();
            table.Merge(IncidenceOutputTable);
            table.Merge(ConfIntervalsTable);
            if (table.Columns.Contains("run"))
            {
                // no need to see which run this is
                table.Columns.Remove("run");
            }
            table.EndLoadData();
            return table;
        }

        /// <summary>
        /// Every plot property setter goes through SetProperty, but UpdatePlots writes the backing
        /// fields directly and skips these setters.
        /// </summary>
        public HivPlotModel HIVDiagnosesPlotModel
        {
            get
            {
                return _HIVDiagnosesPlotModel;
            }
            set
            {
                SetProperty(ref _HIVDiagnosesPlotModel, value);
            }
        }

        public PlotModel CD4Counts1PlotModel
        {
            get
            {
                return _CD4Counts1PlotModel;
            }
            set
            {
                SetProperty(ref _CD4Counts1PlotModel, value);
            }
        }

        public PlotModel CD4Counts2PlotModel
        {
            get
            {
                return _CD4Counts2PlotModel;
            }
            set
            {
                SetProperty(ref _CD4Counts2PlotModel, value);
            }
        }

        public PlotModel CD4Counts3PlotModel
        {
            get
            {
                return _CD4Counts3PlotModel;
            }
            set
            {
                SetProperty(ref _CD4Counts3PlotModel, value);
            }
        }

        public PlotModel CD4Counts4PlotModel
        {
            get
            {
                return _CD4Counts4PlotModel;
            }
            set
            {
                SetProperty(ref _CD4Counts4PlotModel, value);
            }
        }

        public PlotModel AIDSCasesCountPlotModel
        {
            get
            {
                return _AIDSCasesCountPlotModel;
            }
            set
            {
                SetProperty(ref _AIDSCasesCountPlotModel, value);
            }
        }

        public PlotModel HIVAIDSCasesCountPlotModel
        {
            get
            {
                return _HIVAIDSCasesCountPlotModel;
            }
            set
            {
                SetProperty(ref _HIVAIDSCasesCountPlotModel, value);
            }
        }

        public PlotModel NumHIVInfPlotModel
        {
            get
            {
                return _NumHIVInfPlotModel;
            }
            set
            {
                SetProperty(ref _NumHIVInfPlotModel, value);
            }
        }

        public PlotModel TimeToDiagnosisPlotModel
        {
            get
            {
                return _TimeToDiagnosisPlotModel;
            }
            set
            {
                SetProperty(ref _TimeToDiagnosisPlotModel, value);
            }
        }

        public PlotModel AvgTimeToDiagnosisPlotModel
        {
            get
            {
                return _AvgTimeToDiagnosisPlotModel;
            }
            set
            {
                SetProperty(ref _AvgTimeToDiagnosisPlotModel, value);
            }
        }

        public PlotModel TotNumHIVInfPlotModel
        {
            get
            {
                return _TotNumHIVInfPlotModel;
            }
            set
            {
                SetProperty(ref _TotNumHIVInfPlotModel, value);
            }
        }

        public PlotModel PropUndiagPlotModel
        {
            get
            {
                return _PropUndiagPlotModel;
            }
            set
            {
                SetProperty(ref _PropUndiagPlotModel, value);
            }
        }

        public PlotModel London200PlotModel
        {
            get
            {
                return _London200PlotModel;
            }
            set
            {
                SetProperty(ref _London200PlotModel, value);
            }
        }

        public PlotModel London350PlotModel
        {
            get
            {
                return _London350PlotModel;
            }
            set
            {
                SetProperty(ref _London350PlotModel, value);
            }
        }

        /// <summary>
        /// The setter does not refresh IncidenceOutputTableView; that view follows the new table
        /// only after UpdateTables.
        /// </summary>
        public DataTable IncidenceOutputTable
        {
            get
            {
                return _incidenceOutputTable;
            }
            set
            {
                SetProperty(ref _incidenceOutputTable, value);
            }
        }

        /// <summary>
        /// Reflects the table that was current at the last UpdateTables or at construction.
        /// </summary>
        public DataView IncidenceOutputTableView
        {
            get
            {
                return _incidenceOutputTableView;
            }
        }

        public DataTable LondonType1OutputTable
        {
            get
            {
                return _londonType1OutputTable;
            }
            set
            {
                SetProperty(ref _londonType1OutputTable, value);
            }
        }

        public DataView LondonType1OutputTableView
        {
            get
            {
                return _londonType1OutputTableView;
            }
        }

        public DataTable LondonType2OutputTable
        {
            get
            {
                return _londonType2OutputTable;
            }
            set
            {
                SetProperty(ref _londonType2OutputTable, value);
            }
        }

        public DataView LondonType2OutputTableView
        {
            get
            {
                return _londonType2OutputTableView;
            }
        }

        /// <summary>
        /// After SetProperty the view is taken from the new table, so the value must not be null.
        /// </summary>
        public DataTable ConfIntervalsTable
        {
            get
            {
                return _confIntervalsTable;
            }
            set
            {
                SetProperty(ref _confIntervalsTable, value);
                _confIntervalsTableView = _confIntervalsTable.DefaultView;
            }
        }

        public DataView ConfIntervalsTableView
        {
            get
            {
                return _confIntervalsTableView;
            }
        }

        /// <summary>
        /// As with ConfIntervalsTable, the view is replaced from the new table, so the value must
        /// not be null.
        /// </summary>
        public DataTable GoodnessOfFitTable
        {
            get
            {
                return _goodnessOfFitTable;
            }
            set
            {
                SetProperty(ref _goodnessOfFitTable, value);
                _goodnessOfFitTableView = _goodnessOfFitTable.DefaultView;
            }
        }

        public DataView GoodnessOfFitTableView
        {
            get
            {
                return _goodnessOfFitTableView;
            }
        }

        /// <summary>
        /// Built in UpdateTables as a copy of the year column and the counts for this chart, so it
        /// does not follow later edits to the incidence table.
        /// </summary>
        public DataView HIVDiagnosesDataView
        {
            get
            {
                return _HIVDiagnosesDataView;
            }
        }

        public DataView CD4Counts1DataView
        {
            get
            {
                return _CD4Counts1DataView;
            }
        }

        public DataView CD4Counts2DataView
        {
            get
            {
                return _CD4Counts2DataView;
            }
        }

        public DataView CD4Counts3DataView
        {
            get
            {
                return _CD4Counts3DataView;
            }
        }

        public DataView CD4Counts4DataView
        {
            get
            {
                return _CD4Counts4DataView;
            }
        }

        public DataView AIDSCasesCountDataView
        {
            get
            {
                return _AIDSCasesCountDataView;
            }
        }

        public DataView HIVAIDSCasesCountDataView
        {
            get
            {
                return _HIVAIDSCasesCountDataView;
            }
        }

        public DataView NumHIVInfDataView
        {
            get
            {
                return _NumHIVInfDataView;
            }
        }

        /// <summary>
        /// The only per-chart view with a setter. UpdateTimeDiagTable assigns it through this
        /// setter, while the other views are written to their fields.
        /// </summary>
        public DataView TimeToDiagnosisDataView
        {
            get
            {
                return _TimeToDiagnosisDataView;
            }
            set
            {
                SetProperty(ref _TimeToDiagnosisDataView, value);
            }
        }

        public DataView AvgTimeToDiagnosisDataView
        {
            get
            {
                return _AvgTimeToDiagnosisDataView;
            }
        }

        public DataView TotNumHIVInfDataView
        {
            get
            {
                return _TotNumHIVInfDataView;
            }
        }

        public DataView PropUndiagDataView
        {
            get
            {
                return _PropUndiagDataView;
            }
        }

        /// <summary>
        /// Sorted by year whenever its table has a year column.
        /// </summary>
        public DataView London200DataView
        {
            get
            {
                return _London200DataView;
            }
        }

        public DataView London350DataView
        {
            get
            {
                return _London350DataView;
            }
        }
        public string RunLog
        {
            get
            {
                return _runLog;
            }
            set
            {
                SetProperty(ref _runLog, value);
            }
        }

        public int RunCurrentIteration
        {
            get
            {
                return _runCurrentIteration;
            }
            set
            {
                SetProperty(ref _runCurrentIteration, value);
            }
        }

        public DateTime RunStartTime
        {
            get
            {
                return _runStartTime;
            }
            set
            {
                SetProperty(ref _runStartTime, value);
            }
        }

        public DateTime RunEndTime
        {
            get
            {
                return _runEndTime;
            }
            set
            {
                SetProperty(ref _runEndTime, value);
            }
        }

        /// <summary>
        /// Computed from _runEndTime on every read. If the end time was never set, it formats the
        /// default DateTime value.
        /// </summary>
        public string RunEndTimeStr
        {
            get
            {
                return GenericUtils.ConvertDateToString(_runEndTime);
            }
        }

        public TimeSpan RunElapsedTime
        {
            get
            {
                return _runElapsedTime;
            }
            set
            {
                SetProperty(ref _runElapsedTime, value);
            }
        }

        public string RunVersion
        {
            get
            {
                return _runVersion;
            }
            set
            {
                SetProperty(ref _runVersion, value);
            }
        }

        /// <summary>
        /// The first year of the incidence fit, either given to the constructor or taken from the
        /// parent.
        /// </summary>
        public UInt16 RunIncidenceModelFitMinYear
        {
            get
            {
                return _runIncidenceModelFitMinYear;
            }
            set
            {
                SetProperty(ref _runIncidenceModelFitMinYear, value);
            }
        }

        public bool IncidenceHasRun
        {
            get
            {
                return _incidenceHasRun;
            }
            set
            {
                SetProperty(ref _incidenceHasRun, value);
            }
        }

        public bool IncidenceHasResults
        {
            get
            {
                return _incidenceHasResults;
            }
            set
            {
                SetProperty(ref _incidenceHasResults, value);
            }
        }

        /// <summary>
        /// Computed from the two result flags, true when either London type has results. It has no
        /// field or setter of its own.
        /// </summary>
        public bool LondonHasResults
        {
            get
            {
                return _londonType1HasResults || _londonType2HasResults;
            }
        }

        public bool LondonType1HasRun
        {
            get
            {
                return _londonType1HasRun;
            }
            set
            {
                SetProperty(ref _londonType1HasRun, value);
            }
        }

        public bool LondonType1HasResults
        {
            get
            {
                return _londonType1HasResults;
            }
            set
            {
                SetProperty(ref _londonType1HasResults, value);
            }
        }

        public bool LondonType2HasRun
        {
            get
            {
                return _londonType2HasRun;
            }
            set
            {
                SetProperty(ref _londonType2HasRun, value);
            }
        }

        public bool LondonType2HasResults
        {
            get
            {
                return _londonType2HasResults;
            }
            set
            {
                SetProperty(ref _londonType2HasResults, value);
            }
        }

        public bool RunCancelled
        {
            get
            {
                return _runCancelled;
            }
            set
            {
                SetProperty(ref _runCancelled, value);
            }
        }

        // for datagrid rows
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        /// <summary>
        /// Passes the risk group's own value through unchanged.
        /// </summary>
        public bool CreatedByDefault
        {
            get
            {
                return _riskGroup.CreatedByDefault;
            }
        }

        /// <summary>
        /// Merges two tables into a new one, adding missing columns and key information from each.
        /// For example, dt1 with year 2000 and column A, and dt2 with year 2000 and column B, give
        /// one row for 2000 holding both A and B. Years present in only one input get DBNull in the
        /// other's columns.
        /// </summary>
        public static DataTable MergeDataTables(DataTable dt1, DataTable dt2)
        {
            DataTable result = new DataTable();
            result.BeginLoadData();
            // AddWithKey copies the year primary key from the first table that has one. The second
            // merge therefore matches rows by year instead of appending them.
            result.Merge(dt1, false, System.Data.MissingSchemaAction.AddWithKey);
            result.Merge(dt2, false, System.Data.MissingSchemaAction.AddWithKey);
            result.EndLoadData();
            return result;
        }

        /// <summary>
        /// Rebuilds all fourteen plot models from this instance. It assigns the backing fields
        /// directly, so the property setters are not called.
        /// </summary>
        private void UpdatePlots()
        {
            _HIVDiagnosesPlotModel = PlotCreator.GetGoodnessOfFitPlotModel(PlotCreator.PlotType.HIVDiagnoses, this);
            _CD4Counts1PlotModel = PlotCreator.GetGoodnessOfFitPlotModel(PlotCreator.PlotType.CD4Counts1, this);
            _CD4Counts2PlotModel = PlotCreator.GetGoodnessOfFitPlotModel(PlotCreator.PlotType.CD4Counts2, this);
            _CD4Counts3PlotModel = PlotCreator.GetGoodnessOfFitPlotModel(PlotCreator.PlotType.CD4Counts3, this);
            _CD4Counts4PlotModel = PlotCreator.GetGoodnessOfFitPlotModel(PlotCreator.PlotType.CD4Counts4, this);
            _AIDSCasesCountPlotModel = PlotCreator.GetGoodnessOfFitPlotModel(PlotCreator.PlotType.AIDSCasesCount, this);
            _HIVAIDSCasesCountPlotModel = PlotCreator.GetGoodnessOfFitPlotModel(PlotCreator.PlotType.HIVAIDSCasesCount, this);
            _NumHIVInfPlotModel = PlotCreator.GetNumHIVInfPlotModel(PlotCreator.PlotType.NumHIVInf, this);
            _TimeToDiagnosisPlotModel = PlotCreator.GetTimeToDiagnosisPlotModel(PlotCreator.PlotType.TimeToDiagnosis, this);
            _AvgTimeToDiagnosisPlotModel = PlotCreator.GetAvgTimeToDiagnosisPlotModel(PlotCreator.PlotType.AvgTimeToDiagnosis, this);
            _TotNumHIVInfPlotModel = PlotCreator.GetTotNumHIVInfPlotModel(PlotCreator.PlotType.TotNumHIVInf, this);
            _PropUndiagPlotModel = PlotCreator.GetPropUndiagPlotModel(PlotCreator.PlotType.PropUndiag, this);
            _London200PlotModel = PlotCreator.GetLondonPlotModel(PlotCreator.PlotType.London200, this);
            _London350PlotModel = PlotCreator.GetLondonPlotModel(PlotCreator.PlotType.London350, this);
        }

        /// <summary>
        /// Picks the time-to-diagnosis columns from the TimeDiagPlotType setting. The string
        /// comparison is case-sensitive, so only "MEAN" or "MEDIAN" match, and any other value
        /// leaves the current view unchanged.
        /// </summary>
        public void UpdateTimeDiagTable()
        {
            if (Settings.Default.TimeDiagPlotType.Equals("MEAN"))
            {
                // The mean case needs only t_diag. The median case adds the 25th and 75th
                // percentile columns for the band around it.
                TimeToDiagnosisDataView = _incidenceOutputTableView.ToTable(false, new string[] { "year", "t_diag" }).DefaultView;
            }
            else if (Settings.Default.TimeDiagPlotType.Equals("MEDIAN"))
            {
                TimeToDiagnosisDataView = _incidenceOutputTableView.ToTable(false, new string[] { "year", "t_diag_p50", "t_diag_p25", "t_diag_p75" }).DefaultView;
            }
        }

        /// <summary>
        /// Repoints the table views, then rebuilds each per-chart view from the tables whose
        /// results flags are true. It finishes by assembling the London 200 and 350 comparison
        /// tables by merging year-keyed column copies.
        /// </summary>
        private void UpdateTables()
        {
            // Needed because the IncidenceOutputTable and London setters replace the tables
            // without touching these views.
            _incidenceOutputTableView = _incidenceOutputTable.DefaultView;
            _londonType1OutputTableView = _londonType1OutputTable.DefaultView;
            _londonType2OutputTableView = _londonType2OutputTable.DefaultView;

            // Without incidence results these views are left as they were, not cleared.
            if (IncidenceHasResults)
            {
                _HIVDiagnosesDataView = _incidenceOutputTableView.ToTable(false, new string[] { "year", "N_HIV_D", "N_HIV_Obs_M" }).DefaultView;
                _CD4Counts1DataView = _incidenceOutputTableView.ToTable(false, new string[] { "year", "N_CD4_1_D", "N_CD4_1_Obs_M" }).DefaultView;
                _CD4Counts2DataView = _incidenceOutputTableView.ToTable(false, new string[] { "year", "N_CD4_2_D", "N_CD4_2_Obs_M" }).DefaultView;
                _CD4Counts3DataView = _incidenceOutputTableView.ToTable(false, new string[] { "year", "N_CD4_3_D", "N_CD4_3_Obs_M" }).DefaultView;
                _CD4Counts4DataView = _incidenceOutputTableView.ToTable(false, new string[] { "year", "N_CD4_4_D", "N_CD4_4_Obs_M" }).DefaultView;
                _AIDSCasesCountDataView = _incidenceOutputTableView.ToTable(false, new string[] { "year", "N_AIDS_D", "N_AIDS_M" }).DefaultView;
                // The filter applies to this view of the copied table, so rows after 1996 are
                // hidden, not removed.
                _AIDSCasesCountDataView.RowFilter = "year <= 1996";
                _HIVAIDSCasesCountDataView = _incidenceOutputTableView.ToTable(false, new string[] { "year", "N_HIVAIDS_D", "N_HIVAIDS_Obs_M" }).DefaultView;
                _NumHIVInfDataView = _incidenceOutputTableView.ToTable(false, new string[] { "year", "N_Inf_M" }).DefaultView;
                // Called here so the time-to-diagnosis view is rebuilt in step with the new
                // incidence table.
                UpdateTimeDiagTable();
                _AvgTimeToDiagnosisDataView = _incidenceOutputTableView.ToTable(false, new string[] { "year", "D_Avg_Time" }).DefaultView;
                _TotNumHIVInfDataView = _incidenceOutputTableView.ToTable(false, new string[] { "year", "N_Alive", "N_Alive_Diag_M", "N_Und" }).DefaultView;
                _PropUndiagDataView = _incidenceOutputTableView.ToTable(false, new string[] { "year", "N_Und_Alive_p" }).DefaultView;
            }

            // Both tables start empty with no columns, and each MergeDataTables call adds one
            // value column keyed by year.
            DataTable table1UndiagTable = new DataTable();
            DataTable table2UndiagTable = new DataTable();
            if (LondonType1HasResults)
            {
                DataTable dt2001_M_col = _londonType1OutputTableView.ToTable(false, new string[] { "year", "N_200_ALL_M" });
                // The copy needs a year key so that MergeDataTables matches it row by row with
                // columns merged in later.
                dt2001_M_col.PrimaryKey = new DataColumn[] { dt2001_M_col.Columns["year"] };
                table1UndiagTable = MergeDataTables(table1UndiagTable, dt2001_M_col);
                // The rename must happen before the type 2 merge. Otherwise both sources would
                // share N_200_ALL_M and type 2 values would overwrite type 1 values for matching
                // years.
                table1UndiagTable.Columns["N_200_ALL_M"].ColumnName = "AIDS_N_200_ALL_M";
                DataTable dt3501_M_col = _londonType1OutputTableView.ToTable(false, new string[] { "year", "N_350_ALL_M" });
                dt3501_M_col.PrimaryKey = new DataColumn[] { dt3501_M_col.Columns["year"] };
                table2UndiagTable = MergeDataTables(table2UndiagTable, dt3501_M_col);
                table2UndiagTable.Columns["N_350_ALL_M"].ColumnName = "AIDS_N_350_ALL_M";
            }
            if (LondonType2HasResults)
            {
                DataTable dt2001_M_col = _londonType2OutputTableView.ToTable(false, new string[] { "year", "N_200_ALL_M" });
                dt2001_M_col.PrimaryKey = new DataColumn[] { dt2001_M_col.Columns["year"] };
                table1UndiagTable = MergeDataTables(table1UndiagTable, dt2001_M_col);
                // The type 2 column is renamed in the same way, leaving the name N_200_ALL_M free
                // again.
                table1UndiagTable.Columns["N_200_ALL_M"].ColumnName = "HIV_N_200_ALL_M";
                DataTable dt3501_M_col = _londonType2OutputTableView.ToTable(false, new string[] { "year", "N_350_ALL_M" });
                dt3501_M_col.PrimaryKey = new DataColumn[] { dt3501_M_col.Columns["year"] };
                table2UndiagTable = MergeDataTables(table2UndiagTable, dt3501_M_col);
                table2UndiagTable.Columns["N_350_ALL_M"].ColumnName = "HIV_N_350_ALL_M";
            }
            if (IncidenceHasResults)
            {
                DataTable dtN_Und_CD4_4_M_col = _incidenceOutputTableView.ToTable(false, new string[] { "year", "N_Und_CD4_4_M" });
                dtN_Und_CD4_4_M_col.PrimaryKey = new DataColumn[] { dtN_Und_CD4_4_M_col.Columns["year"] };
                // The undiagnosed count for CD4 band 4 joins the 200 table, and the computed band
                // 3 plus 4 sum joins the 350 table.
                table1UndiagTable = MergeDataTables(table1UndiagTable, dtN_Und_CD4_4_M_col);
                DataTable dtN_Und_CD4_3p4_M_col = _incidenceOutputTableView.ToTable(false, new string[] { "year", "N_Und_CD4_3p4_M" });
                dtN_Und_CD4_3p4_M_col.PrimaryKey = new DataColumn[] { dtN_Und_CD4_3p4_M_col.Columns["year"] };
                table2UndiagTable = MergeDataTables(table2UndiagTable, dtN_Und_CD4_3p4_M_col);
            }
            // For example, with type 1 and incidence results only, the 200 view has year,
            // AIDS_N_200_ALL_M and N_Und_CD4_4_M.
            _London200DataView = table1UndiagTable.DefaultView;
            // With no results of any kind the table has no year column, and the check avoids
            // sorting on a column that does not exist.
            if (table1UndiagTable.Columns.Contains("year"))
            {
                _London200DataView.Sort = "year ASC";
            }
            _London350DataView = table2UndiagTable.DefaultView;
            if (table2UndiagTable.Columns.Contains("year"))
            {
                _London350DataView.Sort = "year ASC";
            }
        }

        /// <summary>
        /// No validation rules are defined for this model.
        /// </summary>
        protected override void ValidateSelf()
        {
        }

        /// <summary>
        /// Maps each log-likelihood column in the bootstrap parameter file to its display label.
        /// Each key K also requires an observation-count column named N_ followed by K.
        /// </summary>
        private static Dictionary<string, string> _gofColumnNames = new Dictionary<string, string>
        {
            { "LL_HIV", "HIV diagnoses, total" },
            { "LL_CD4_1", "HIV diagnoses, CD4 >= 500" },
            { "LL_CD4_2", "HIV diagnoses, CD4 350 - 499" },
            { "LL_CD4_3", "HIV diagnoses, CD4 200 - 349" },
            { "LL_CD4_4", "HIV diagnoses, CD4 < 200" },
            { "LL_HIVAIDS", "HIV/AIDS diagnoses" },
            { "LL_AIDS", "AIDS diagnoses, total" }
        };
    }
}
