/*
 * Drives a five-page wizard that collects settings for a new model and hands them to MainViewModel
 * as a HivModel. Navigation commands listen to PropertyChanged, and the Step setter updates the
 * title and page path. Moving to step index 1 runs RunStep1Checks, which loads the input data
 * through three data managers, derives year ranges per method, tests the output folder and aligns
 * risk categories, switching off methods whose categories disagree. Final builds the model from
 * this shared state, closes the dialog and calls Reset, which returns the wizard to step 0.
 */
using HivModellingTool.Commands.NewModel;
using HivModellingTool.Models;
using HivModellingTool.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace HivModellingTool.ViewModels
{
    public class NewModelViewModel : BindableBase
    {
        /// <summary>
        /// Number of wizard pages; Step runs from 0 to STEPS_NO - 1, so IsLastStep is true at 4 and
        /// the title shows Step 1 of 5 through Step 5 of 5.
        /// </summary>
        private const int STEPS_NO = 5;

        /// <summary>
        /// Invoked by Final after the model is added, without a null check, so it must be assigned
        /// before Final runs.
        /// </summary>
        public Action CloseNewModelDialogAction { get; set; }

        private int _step;

        private string _title;

        private bool _isIncidenceMethodEnabled;
        private bool _isIncidenceMethodFullData;
        private bool _isLondonType1MethodEnabled;
        private bool _isLondonType2MethodEnabled;

        private string _currentPage;

        private string _inputDataPath;
        private string _outputResultsPath;
        private bool _isOutputResultsPathValid;

        /// <summary>
        /// Error and message tables per method; null until RunStep1Checks first runs, which the
        /// CleanData properties treat as clean.
        /// </summary>
        private Dictionary<string, string> _errorsIncidence;
        private Dictionary<string, string> _messagesIncidence;
        private Dictionary<string, string> _errorsLondonType1;
        private Dictionary<string, string> _messagesLondonType1;
        private Dictionary<string, string> _errorsLondonType2;
        private Dictionary<string, string> _messagesLondonType2;

        /// <summary>
        /// Raw per-key (min, max) years reported by the incidence data manager, the input to the
        /// final ranges below.
        /// </summary>
        private Dictionary<string, Tuple<ushort, ushort>> _incidencePreMinMaxYears;
        /// <summary>
        /// Final ranges per key as (label, first year, last year); a range of 1979 to 1979, one
        /// below the All minimum, is written where a series has no usable years.
        /// </summary>
        private Dictionary<string, Tuple<string, ushort, ushort>> _incidenceFinalMinMaxYears;
        private Dictionary<string, Tuple<string, ushort, ushort>> _londonFinalMinMaxYears;

        private DiagnosisRatesModel _diagnosisRatesModel;

        /// <summary>
        /// The three data managers are kept so Final can pass them on to HivModel.
        /// </summary>
        private IncidencePopulationDataManager _incidenceChecker;
        private LondonPopulationDataManager _londonType1Checker;
        private LondonPopulationDataManager _londonType2Checker;

        private List<string> _riskCategories;

        public NewModelViewModel()
        {
            Commands = new Dictionary<string, ICommand>();

            var previousStepCommand = new PreviousStepCommand();
            // Each navigation command receives every PropertyChanged event of this view model
            // through OnCanExecuteChanged.
            this.PropertyChanged += previousStepCommand.OnCanExecuteChanged;
            Commands.Add("Previous", previousStepCommand);

            var nextStepCommand = new NextStepCommand();
            this.PropertyChanged += nextStepCommand.OnCanExecuteChanged;
            Commands.Add("Next", nextStepCommand);

            var lastStepCommand = new LastStepCommand();
            this.PropertyChanged += lastStepCommand.OnCanExecuteChanged;
            Commands.Add("Last", lastStepCommand);

            Commands.Add("BrowseInputDataPathCommand", new BrowseInputDataPathCommand());
            Commands.Add("BrowseOutputResultsPathCommand", new BrowseOutputResultsPathCommand());

            // Reset runs last so the commands are already subscribed when Step and the method
            // flags are first set.
            Reset();
        }

        public Dictionary<string, ICommand> Commands { get; private set; }

        #region Bindable Properties

        public int Step
        {
            get
            {
                return _step;
            }
            set
            {
                SetProperty(ref _step, value);
                // Title is set through its backing field with an explicit name because it has no
                // setter; Step 0 gives Step 1 of 5.
                SetProperty(ref _title, string.Format("Step {0} of {1}", value + 1, STEPS_NO), "Title");

                // Entering index 1 reruns every data check each time, also after going back and
                // forward again, and before CurrentPage switches, so the checks finish before the
                // second page is requested.
                if (Step == 1)
                    RunStep1Checks();

                // Step 0 maps to /Controls/NewModelWizardStep1.xaml, the page number being one
                // more than the index.
                SetProperty(ref _currentPage, String.Format("/Controls/NewModelWizardStep{0}.xaml", value + 1), "CurrentPage");
            }
        }

        public string CurrentPage
        {
            get
            {
                return _currentPage;
            }
        }

        public bool IsLastStep
        {
            get
            {
                return _step == STEPS_NO - 1;
            }
        }

        public bool IsIncidenceMethodEnabled
        {
            get { return _isIncidenceMethodEnabled; }
            set
            {
                SetProperty(ref _isIncidenceMethodEnabled, value);
            }
        }

        public bool IsIncidenceMethodFullData
        {
            get { return _isIncidenceMethodFullData; }
            set
            {
                SetProperty(ref _isIncidenceMethodFullData, value);
            }
        }

        public bool IsLondonMethodEnabled
        {
            get { return (_isLondonType1MethodEnabled || _isLondonType2MethodEnabled); }
        }

        public bool IsLondonType1MethodEnabled
        {
            get { return _isLondonType1MethodEnabled; }
            set
            {
                SetProperty(ref _isLondonType1MethodEnabled, value);
            }
        }

        public bool IsLondonType2MethodEnabled
        {
            get { return _isLondonType2MethodEnabled; }
            set
            {
                SetProperty(ref _isLondonType2MethodEnabled, value);
            }
        }

        public bool IsAtLeastOneLondonTypeEnabled
        {
            get { return (_isLondonType1MethodEnabled || _isLondonType2MethodEnabled); }
        }

        /// <summary>
        /// True when either London type is off; IsAtLeastOneMethodDisabled builds on it to tell
        /// whether any method is still unselected.
        /// </summary>
        public bool IsAtLeastOneLondonTypeDisabled
        {
            get { return (!_isLondonType1MethodEnabled || !_isLondonType2MethodEnabled); }
        }

        public bool IsAtLeastOneMethodEnabled
        {
            get { return (_isIncidenceMethodEnabled || IsAtLeastOneLondonTypeEnabled); }
        }

        public bool IsAtLeastOneMethodDisabled
        {
            get { return (!_isIncidenceMethodEnabled || IsAtLeastOneLondonTypeDisabled); }
        }

        public List<string> RiskCategories
        {
            get { return _riskCategories; }
        }

        public bool IsInputDataValid
        {
            // Reads RiskCategories.Count, so it relies on RunStep1Checks having built the list; an
            // empty list, no enabled method or an invalid output path each make it false.
            get { return (IsAtLeastOneMethodEnabled && IsOutputResultsPathValid && (RiskCategories.Count > 0)); }
        }

        public bool IncidenceCleanData
        {
            get
            {
                bool res = true;
                // Before the first check the tables are null and the data counts as clean;
                // afterwards it is clean only when both tables are empty.
                if (_messagesIncidence != null && _errorsIncidence != null)
                    res = (_messagesIncidence.Count == 0) && (_errorsIncidence.Count == 0);

                return res;
            }
        }

        public bool LondonType1CleanData
        {
            get
            {
                bool res = true;
                if (_messagesLondonType1 != null && _errorsLondonType1 != null)
                    res = (_messagesLondonType1.Count == 0) && (_errorsLondonType1.Count == 0);

                return res;
            }
        }

        public bool LondonType2CleanData
        {
            get
            {
                bool res = true;
                if (_messagesLondonType2 != null && _errorsLondonType2 != null)
                    res = (_messagesLondonType2.Count == 0) && (_errorsLondonType2.Count == 0);

                return res;
            }
        }
        #endregion


        #region Step1 Page Properties
        public string Title
        {
            get { return _title; }
        }

        public string InputDataPath
        {
            get { return _inputDataPath; }
            set
            {
                SetProperty(ref _inputDataPath, value);
            }
        }

        public string OutputResultsPath
        {
            get { return _outputResultsPath; }
            set
            {
                SetProperty(ref _outputResultsPath, value);
            }
        }

        public bool IsOutputResultsPathValid
        {
            get { return _isOutputResultsPathValid; }
            set
            {
                SetProperty(ref _isOutputResultsPathValid, value);
            }
        }

        public Dictionary<string, string> ErrorsIncidence
        {
            get { return _errorsIncidence; }
        }

        public Dictionary<string, string> MessagesIncidence
        {
            get { return _messagesIncidence; }
        }

        public Dictionary<string, string> ErrorsLondonType1
        {
            get { return _errorsLondonType1; }
        }

        public Dictionary<string, string> MessagesLondonType1
        {
            get { return _messagesLondonType1; }
        }

        public Dictionary<string, string> ErrorsLondonType2
        {
            get { return _errorsLondonType2; }
        }

        public Dictionary<string, string> MessagesLondonType2
        {
            get { return _messagesLondonType2; }
        }

        #endregion

        public Dictionary<string, Tuple<string, ushort, ushort>> IncidenceFinalMinMaxYears
        {
            get { return _incidenceFinalMinMaxYears; }
        }

        public Dictionary<string, Tuple<string, ushort, ushort>> LondonFinalMinMaxYears
        {
            get { return _londonFinalMinMaxYears; }
        }

        public DiagnosisRatesModel DiagnosisRatesModel
        {
            get { return _diagnosisRatesModel; }
        }

        public string RiskCategoriesMessage
        {
            get
            {
                // Joins the categories with commas, e.g. A and B give "...: A, B."; needs
                // _riskCategories set by RunStep1Checks.
                return string.Format("The following populations have been initialized based on the input data provided: {0}.", String.Join(", ", _riskCategories.ToList()));
            }
        }

        public void Final()
        {
            // Snapshot of the wizard state gathered by the checks and the bound properties,
            // including the three data managers.
            HivModel model = new HivModel(
                _isIncidenceMethodEnabled,
                _isIncidenceMethodFullData,
                _isLondonType1MethodEnabled,
                _isLondonType2MethodEnabled,
                _inputDataPath,
                _outputResultsPath,
                _incidenceFinalMinMaxYears,
                _diagnosisRatesModel,
                _riskCategories,
                _incidenceChecker,
                _londonType1Checker,
                _londonType2Checker,
                _londonFinalMinMaxYears);

            MainViewModel mainViewModel = MainViewModel.Instance;
            mainViewModel.AddModel(model);

            CloseNewModelDialogAction();

            // Reset returns the same instance to step 0 with all methods off, ready for reuse.
            Reset();
        }

        private void Cancel()
        {
            Reset();
        }

        private void Reset()
        {
            // Defaults: no method selected and full incidence data; setting Step last refreshes
            // Title and CurrentPage and, being 0, runs no data checks.
            IsIncidenceMethodEnabled = false;
            IsIncidenceMethodFullData = true;
            IsLondonType1MethodEnabled = false;
            IsLondonType2MethodEnabled = false;
            Step = 0;
        }

        private void RunStep1Checks()
        {
            // Incidence tables keep the manager's own dictionaries, while the London tables below
            // are copied into new ones.
            IncidencePopulationDataManager incidenceChecker = IncidencePopulationDataManager.LoadData(InputDataPath);
            _errorsIncidence = incidenceChecker.ValidationDetails.Errors;
            _messagesIncidence = incidenceChecker.ValidationDetails.Messages;
            _incidenceChecker = incidenceChecker;
            _incidencePreMinMaxYears = incidenceChecker.MinMaxYears;
            // Starting flag; the risk category check at the end may still clear it.
            _isIncidenceMethodEnabled = incidenceChecker.IsValid;

            // When incidence data is invalid, _incidenceFinalMinMaxYears and _diagnosisRatesModel
            // keep whatever an earlier run left, null on the first run.
            if (_isIncidenceMethodEnabled)
            {
                // compute final min and max years for incidence type data
                _incidenceFinalMinMaxYears = new Dictionary<string, Tuple<string, ushort, ushort>>();

                // to compute the minYear for All, we must consider all IndicenceType variables in Diagnosis and in ReportedClinicalStage
                Regex allSearchRegex = new Regex("^(HIV|AIDS)");
                // The All range always starts at 1980 and ends at the latest year of any key
                // starting HIV or AIDS; Max throws if no such key exists, so valid incidence data
                // is expected to hold one.
                ushort allMinYear = 1980;
                ushort allMaxYear = _incidencePreMinMaxYears.Where(t => allSearchRegex.IsMatch(t.Key)).Select(t => t.Value.Item2).Max();
                _incidenceFinalMinMaxYears.Add("All", new Tuple<string, ushort, ushort>("Range of calculations", allMinYear, allMaxYear));

                // Keys starting HIV_CD4 are the per-CD4 series; their earliest start and latest
                // end form one combined span.
                Regex cd4SearchRegex = new Regex("^HIV_CD4");
                List<ushort> cd4MinYears = _incidencePreMinMaxYears.Where(t => cd4SearchRegex.IsMatch(t.Key)).Select(t => t.Value.Item1).ToList();
                List<ushort> cd4MaxYears = _incidencePreMinMaxYears.Where(t => cd4SearchRegex.IsMatch(t.Key)).Select(t => t.Value.Item2).ToList();
                if ((cd4MinYears.Count() > 0) && (cd4MaxYears.Count() > 0))
                {
                    const int cd4MinYear = 1984;
                    int cd4MaxYear = allMaxYear;
                    { // minYear, maxYear
                        int minYear = cd4MinYears.Min();
                        int maxYear = cd4MaxYears.Max();

                        // Clip the CD4 span to 1984..allMaxYear when they overlap; e.g. data
                        // 1990..2015 with allMaxYear 2015 gives 1990..2015, and cd4MaxYear becomes
                        // 1989 so the total HIV range below must end before CD4 data starts.
                        if ((minYear <= cd4MaxYear) && (cd4MinYear <= maxYear) && (cd4MinYear <= cd4MaxYear))
                        {
                            minYear = Math.Max(minYear, cd4MinYear);
                            maxYear = Math.Min(maxYear, cd4MaxYear);
                            cd4MaxYear = minYear - 1;

                        } else {

                            // No overlap gives the empty 1979..1979 range.
                            minYear = (allMinYear - 1);
                            maxYear = (allMinYear - 1);
                        }

                        _incidenceFinalMinMaxYears.Add("HIVCD4", new Tuple<string, ushort, ushort>("HIV diagnoses, by CD4 count", (ushort)minYear, (ushort)maxYear));
                    }

                    { // minYear, maxYear
                        // HIV here, and HIVAIDS further down, are indexed directly, so the data
                        // must contain both keys or KeyNotFoundException is thrown.
                        int minYear = _incidencePreMinMaxYears["HIV"].Item1;
                        int maxYear = _incidencePreMinMaxYears["HIV"].Item2;

                        // Same clip against 1984 and the shrunk cd4MaxYear; continuing the
                        // example, HIV data 1985..2015 gives 1985..1989, while HIV data starting
                        // in 1992 finds no overlap and gets 1979..1979.
                        if ((minYear <= cd4MaxYear) && (cd4MinYear <= maxYear) && (cd4MinYear <= cd4MaxYear))
                        {
                            minYear = Math.Max(minYear, cd4MinYear);
                            maxYear = Math.Min(maxYear, cd4MaxYear);
                            cd4MaxYear = minYear - 1;
                        } else {
                            minYear = (allMinYear - 1);
                            maxYear = (allMinYear - 1);
                        }

                        _incidenceFinalMinMaxYears.Add("HIV", new Tuple<string, ushort, ushort>("HIV diagnoses, total", (ushort)minYear, (ushort)maxYear));
                    }

                } else {

                    // Without CD4 series, HIVCD4 gets the empty 1979..1979 range and the total HIV
                    // series is clipped to 1984..allMaxYear alone, e.g. 1982..2012 becomes
                    // 1984..2012.
                    _incidenceFinalMinMaxYears.Add("HIVCD4", new Tuple<string, ushort, ushort>("HIV diagnoses, by CD4 count", (ushort)(allMinYear - 1), (ushort)(allMinYear - 1)));

                    const int hivMinYear = 1984;
                    int hivMaxYear = allMaxYear;
                    {
                        int minYear = _incidencePreMinMaxYears["HIV"].Item1;
                        int maxYear = _incidencePreMinMaxYears["HIV"].Item2;

                        if ((minYear <= hivMaxYear) && (hivMinYear <= maxYear) && (hivMinYear <= hivMaxYear))
                        {
                            minYear = Math.Max(minYear, hivMinYear);
                            maxYear = Math.Min(maxYear, hivMaxYear);
                            hivMaxYear = minYear - 1;
                        } else {
                            minYear = (allMinYear - 1);
                            maxYear = (allMinYear - 1);
                        }

                        _incidenceFinalMinMaxYears.Add("HIV", new Tuple<string, ushort, ushort>("HIV diagnoses, total", (ushort)minYear, (ushort)maxYear));
                    }
                }

                // construct final AIDS MinMax years
                int aidsMinYear = (allMinYear - 1);
                // Without AIDS data the range stays 1979..1979; with it, the end is capped at
                // 1995, e.g. 1982..2010 becomes 1982..1995.
                int aidsMaxYear = (allMinYear - 1);
                if (_incidencePreMinMaxYears.ContainsKey("AIDS"))
                {
                    aidsMinYear = _incidencePreMinMaxYears["AIDS"].Item1;
                    aidsMaxYear = Math.Min(_incidencePreMinMaxYears["AIDS"].Item2, (ushort)1995);
                }
                _incidenceFinalMinMaxYears.Add("AIDS", new Tuple<string, ushort, ushort>("AIDS diagnoses, total", (ushort)aidsMinYear, (ushort)aidsMaxYear));

                // construct final HIVAIDS MinMax years
                _incidenceFinalMinMaxYears.Add("HIVAIDS", new Tuple<string, ushort, ushort>("HIV/AIDS diagnoses, total", _incidencePreMinMaxYears["HIVAIDS"].Item1, _incidencePreMinMaxYears["HIVAIDS"].Item2));

                const int startYear = 1984;
                _diagnosisRatesModel = new DiagnosisRatesModel(allMinYear, allMaxYear, 5, startYear);
            }

            // London type 1 uses the AIDS data type and type 2 HIV_RELATED_SYMPTOMS; each run
            // copies their errors and messages into fresh dictionaries.
            _errorsLondonType1 = new Dictionary<string, string>();
            _messagesLondonType1 = new Dictionary<string, string>();
            LondonPopulationDataManager londonType1Checker = LondonPopulationDataManager.LoadData(InputDataPath, LondonPopulationDataManager.DataType.AIDS);
            _londonType1Checker = londonType1Checker;
            _isLondonType1MethodEnabled = londonType1Checker.IsValid;

            londonType1Checker.ValidationDetails.Errors.ToList().ForEach(x => _errorsLondonType1.Add(x.Key, x.Value));
            londonType1Checker.ValidationDetails.Messages.ToList().ForEach(x => _messagesLondonType1.Add(x.Key, x.Value));

            _errorsLondonType2 = new Dictionary<string, string>();
            _messagesLondonType2 = new Dictionary<string, string>();
            LondonPopulationDataManager londonType2Checker = LondonPopulationDataManager.LoadData(InputDataPath, LondonPopulationDataManager.DataType.HIV_RELATED_SYMPTOMS);
            _londonType2Checker = londonType2Checker;
            _isLondonType2MethodEnabled = londonType2Checker.IsValid;

            londonType2Checker.ValidationDetails.Errors.ToList().ForEach(x => _errorsLondonType2.Add(x.Key, x.Value));
            londonType2Checker.ValidationDetails.Messages.ToList().ForEach(x => _messagesLondonType2.Add(x.Key, x.Value));

            // London MinMax years
            Dictionary<string, Tuple<ushort, ushort>> londonMinMaxYears = new Dictionary<string, Tuple<ushort, ushort>>();
            // Only valid types contribute years; Add throws if both types report the same key, so
            // when both are enabled their keys must differ.
            if (_isLondonType1MethodEnabled)
                londonType1Checker.MinMaxYears.ToList().ForEach(x => londonMinMaxYears.Add(x.Key, x.Value));

            if (_isLondonType2MethodEnabled)
                londonType2Checker.MinMaxYears.ToList().ForEach(x => londonMinMaxYears.Add(x.Key, x.Value));

            // compute final min and max years for London type data
            _londonFinalMinMaxYears = new Dictionary<string, Tuple<string, ushort, ushort>>();
            if (_isLondonType1MethodEnabled || _isLondonType2MethodEnabled)
            {
                // London All spans the earliest start and latest end over merged keys starting
                // HIV_CD4_LM; Min and Max throw if none of them matches.
                Regex allSearchRegex = new Regex("^HIV_CD4_LM");
                ushort allMinYear = londonMinMaxYears.Where(t => allSearchRegex.IsMatch(t.Key)).Select(t => t.Value.Item1).Min();
                ushort allMaxYear = londonMinMaxYears.Where(t => allSearchRegex.IsMatch(t.Key)).Select(t => t.Value.Item2).Max();
                _londonFinalMinMaxYears.Add("All", new Tuple<string, ushort, ushort>("Range of calculations", allMinYear, allMaxYear));
            }

            // Ouput results path
            _isOutputResultsPathValid = System.IO.Path.IsPathRooted(_outputResultsPath);
            // A null or relative path is invalid; a rooted one is created when missing and then
            // must pass a write test, and exceptions from CreateDirectory propagate out of the
            // Step setter.
            if (_isOutputResultsPathValid)
            {
                if (!System.IO.Directory.Exists(_outputResultsPath))
                    System.IO.Directory.CreateDirectory(_outputResultsPath);

                _isOutputResultsPathValid = HasWriteAccessToFolder(_outputResultsPath);
            }

            { // Risk categories check
                _riskCategories = new List<string>();

                // All three managers are read here whether or not their method is enabled.
                List<string> incidenceRiskCategories = _incidenceChecker.RiskCategories;
                List<string> londonType1RiskCategories = _londonType1Checker.RiskCategories;
                List<string> londonType2RiskCategories = _londonType2Checker.RiskCategories;

                List<string> riskCategories = new List<string>();
                // The reference list comes from the first enabled method with categories, in the
                // order incidence, London type 1, London type 2; with none, it stays empty.
                if (_isIncidenceMethodEnabled && incidenceRiskCategories.Count > 0)
                    riskCategories = incidenceRiskCategories;

                else if (_isLondonType1MethodEnabled && londonType1RiskCategories.Count > 0)
                    riskCategories = londonType1RiskCategories;

                else if (_isLondonType2MethodEnabled && londonType2RiskCategories.Count > 0)
                    riskCategories = londonType2RiskCategories;

                HashSet<string> refSet = new HashSet<string>(riskCategories);
                // Each method passes only with a non-empty set equal to the reference, order
                // ignored: with reference {A, B}, {B, A} passes and {A} fails, and an empty
                // reference fails every method.
                bool incidenceRiskCategoriesOK = refSet.SetEquals(incidenceRiskCategories) && (incidenceRiskCategories.Count > 0);
                bool londonType1IsRiskCategoriesOK = refSet.SetEquals(londonType1RiskCategories) && (londonType1RiskCategories.Count > 0);
                bool londonType2IsRiskCategoriesOK = refSet.SetEquals(londonType2RiskCategories) && (londonType2RiskCategories.Count > 0);

                // With no passing method, RiskCategories stays empty and IsInputDataValid is
                // false.
                if (incidenceRiskCategoriesOK || londonType1IsRiskCategoriesOK || londonType2IsRiskCategoriesOK)
                    _riskCategories = riskCategories;

                // A method whose categories disagree is switched off, while a passing check never
                // turns a method on.
                _isIncidenceMethodEnabled &= incidenceRiskCategoriesOK;
                _isLondonType1MethodEnabled &= londonType1IsRiskCategoriesOK;
                _isLondonType2MethodEnabled &= londonType2IsRiskCategoriesOK;
            }
        }

        private bool HasWriteAccessToFolder(string folderPath)
        {
            try
            {
                // Creates a randomly named file with a one-byte buffer and DeleteOnClose, then
                // disposes it at once, so the test leaves no file behind; any exception means no
                // write access.
                System.IO.File.Create(System.IO.Path.Combine(folderPath, System.IO.Path.GetRandomFileName()), 1, System.IO.FileOptions.DeleteOnClose).Dispose();

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
