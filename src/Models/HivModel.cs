/*
 * Holds every setting of one modelling run: the steering file's meta data, the parameters of the
 * incidence method and of the two London methods, and one HivSubModel per risk group. A model is
 * built either by the public constructor, from data the population data managers have already
 * loaded, or by LoadFromFile and FromXElement, which start from the private constructor's defaults
 * and overwrite whatever the XML holds; ToXElement and Save write the same layout back. Property
 * setters go through SetPropertyLocal, so each real change raises a notification and sets
 * HasChanged. The derived arrays (delta, tc, theta and the number of time intervals) are rebuilt
 * by UpdateParameters, by any change to the diagnosis rate intervals and by a new knots count, so
 * code that writes fields directly has to call UpdateParameters afterwards.
 */
using System;
using System.Linq;
using HivModellingTool.Utils;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;

namespace HivModellingTool.Models
{
    /// <summary>
    /// Root of the model tree; it passes itself to the consistency rules, sub models and risk
    /// groups it creates, and it relies on ValidationBase for SetProperty, whose bool result
    /// reports whether the stored value really changed, and for the ValidateSelf hook.
    /// </summary>
    public class HivModel : ValidationBase
    {
        //Constants
        private const ushort MIN_YEAR = 1980;
        /// <summary>
        /// Default upper year for both the incidence and the London year ranges when no data ranges
        /// are supplied.
        /// </summary>
        private const ushort MAX_YEAR = 2014; 
        /// <summary>
        /// Default upper year of the AIDS fit range.
        /// </summary>
        private const ushort MAX_AIDS = 1995;
        private const ushort MAX_KNOTS = 10;
        /// <summary>
        /// Row count of the delta matrix; every interval writes one cell per category in each of
        /// its columns.
        /// </summary>
        private const ushort CD4_COUNT_CATEGORIES = 4;
        /// <summary>
        /// Default country, also used in place of the value "None" found in older files.
        /// </summary>
        private const string COUNTRY = @"Other";
        //Constants for reading XML file
        private const ushort CURRENT_FILE_VERSION = 2;
        //End of constants

        // GENERIC
        private bool _hasChanged;
        /// <summary>
        /// Path of the steering file; empty until the model is loaded or saved, and used as the
        /// base directory when relative data and results paths are resolved.
        /// </summary>
        private string _inputFileName;
        private string _name;
        private string _author;
        private string _description;
        /// <summary>
        /// May be relative; AbsoluteInputDataPath resolves it against the steering file's
        /// directory.
        /// </summary>
        private string _inputDataPath; // input directory where all incidence input data files are placed
        private string _outputResultsPath; // output directory where results files are saved
        
        //Incidence model fields
        private bool _incidenceModelRun; //boolena var to set whether the incidence method is to be run or not
        private bool _incidenceModelFullData; //boolean var to indicate whether we allow to extend the region region data-sets in order to probide more input
        //London Models fields
        private bool _londonModelRun; //whether to run any of the London Models or not
        /// <summary>
        /// The two type flags are kept separately from _londonModelRun; the constructor sets that
        /// flag to their OR, while file loading reads all three as stored.
        /// </summary>
        private bool _londonType1ModelRun;
        private bool _londonType2ModelRun;
        /// <summary>
        /// Whether each method has usable input: the constructor copies the enable flags, and
        /// FromXElement sets them from the validity of the loaded data managers.
        /// </summary>
        private bool _canRunIncidenenceMethod;
        private bool _canRunLondonType1Method;
        private bool _canRunLondonType2Method;
        /// <summary>
        /// Either passed in by the constructor or loaded by FromXElement from
        /// AbsoluteInputDataPath.
        /// </summary>
        private IncidencePopulationDataManager _incidencePopulationDataMgr;
        private LondonPopulationDataManager _londonPopulationType1DataMgr;
        private LondonPopulationDataManager _londonPopulationType2DataMgr;
        private ushort _incidenceModelMinYear;
        private ushort _incidenceModelMaxYear;
        private ushort _incidenceModelMinFitPos;
        private ushort _incidenceModelMaxFitPos;
        private ushort _incidenceModelMinFitCD4;
        private ushort _incidenceModelMaxFitCD4;
        private ushort _incidenceModelMinFitAIDS;
        private ushort _incidenceModelMaxFitAIDS;
        private ushort _incidenceModelMinFitHIVAIDS;
        private ushort _incidenceModelMaxFitHIVAIDS;
        private string _incidenceModelCountry;
        /// <summary>
        /// Sets the width of theta, which is always this count plus four.
        /// </summary>
        private ushort _incidenceModelKnotsCount;
        private bool _incidenceModelStartIncZero;
        private double _incidenceModelRDisp;
        private DistributionType _incidenceModelDistributionFit;
        /// <summary>
        /// Equals the number of diagnosis rate intervals plus the number of those marked as a jump,
        /// because a jump interval takes two columns.
        /// </summary>
        private ushort _incidenceModelNumTimeIntervals;
        /// <summary>
        /// One entry per column of _incidenceModelDelta, rebuilt together with it.
        /// </summary>
        private ObservableCollection<LhsVarWrapper> _incidenceModelTc;
        /// <summary>
        /// CD4_COUNT_CATEGORIES rows by _incidenceModelNumTimeIntervals columns of parameter
        /// indices; see UpdateIntervalParameters.
        /// </summary>
        private ushort[,] _incidenceModelDelta;
        private DiagnosisRatesModel _incidenceModelDiagnosisRates;
        private ConsistencyRulesModel _consistencyRules;
        /// <summary>
        /// Single row of ones, rebuilt by UpdateTheta.
        /// </summary>
        private ushort[,] _incidenceModelTheta;
        /// <summary>
        /// Not read from or written to the file; the IncidenceModelBSIterCount setter derives it as
        /// count &gt; 0.
        /// </summary>
        private bool _incidenceModelBSRun;
        private ushort _incidenceModelBSIterCount;
        private ushort _incidenceModelBSStartIter;
        private bool _incidenceModelLHSRun;
        private ushort _incidenceModelLHSStartIter;
        //London Model Fields
        private ushort _londonModelMinYear;
        private ushort _londonModelMaxYear;
        private double _incidenceModelDelta4Fac;
        private bool _incidenceModelMaxIncCorr;
        private IncidenceCurveType _incidenceModelSplineType;
        private ushort _londonModelBSIterCount;
        private double _londonModelRateW;
        /// <summary>
        /// Sub model shown as selected; after construction or loading it is the first one in
        /// _hivSubModels.
        /// </summary>
        private HivSubModel _currentHivSubModel;
        /// <summary>
        /// Set only by the public constructor and by FromXElement when the file has a Meta element;
        /// the private constructor leaves it null.
        /// </summary>
        private ObservableCollection<HivSubModel> _hivSubModels;
        // Private fields:
        private List<string> _usedRiskGroupsNames = new List<string>();

        //Type of probabiliy distribution function to use for data fitting, default to Poisson distribution
        public enum DistributionType
        {
            /// <summary>
            /// The file parser never yields ERROR; any text other than "POISSON" (case-insensitive)
            /// is read as NEGATIVE_BINOMIAL.
            /// </summary>
            ERROR               = 0,
            POISSON             = 1,
            NEGATIVE_BINOMIAL   = 2
        };

        //Type of spline to use for the incidence curve
        public enum IncidenceCurveType
        {
            /// <summary>
            /// The file parser never yields ERROR; any text other than "M-SPLINES"
            /// (case-insensitive) is read as B_SPLINES.
            /// </summary>
            ERROR = 0,
            M_SPLINES = 1,
            B_SPLINES = 2
        };

        /**
         * Private constructor used for default values when the model is empty
         **/
        private HivModel()
        {
            // ### Genric
            _inputFileName = String.Empty;
            _name = String.Empty;
            _author = String.Empty;
            _description = String.Empty;
            // With _inputFileName also empty, GetAbsolutePath hands these empty paths back
            // unchanged.
            _inputDataPath = String.Empty;
            _outputResultsPath = String.Empty;
            // ### Incidence Model
            _incidenceModelRun = false;
            _incidenceModelFullData = true;
            // ### London Models
            _londonModelRun = false;
            _londonType1ModelRun = false;
            _londonType2ModelRun = false;
            // ### Generic
            _canRunIncidenenceMethod = false;
            _canRunLondonType1Method = false;
            _canRunLondonType2Method = false;
            // ### Incidence Model
            _incidenceModelMinYear = MIN_YEAR;
            _incidenceModelMaxYear = MAX_YEAR;
            // Default fit ranges; a loaded file keeps them for every element it lacks.
            _incidenceModelMinFitPos = 1984;
            _incidenceModelMaxFitPos = 2013;
            _incidenceModelMinFitCD4 = 1984;
            _incidenceModelMaxFitCD4 = 2013;
            _incidenceModelMinFitAIDS = 1980;
            _incidenceModelMaxFitAIDS = MAX_AIDS;
            _incidenceModelMinFitHIVAIDS = 1996;
            _incidenceModelMaxFitHIVAIDS = 2012;
            _incidenceModelKnotsCount = 4;
            _incidenceModelStartIncZero = true;
            _incidenceModelDistributionFit = DistributionType.POISSON;
            _incidenceModelRDisp = 1e+10;
            // Default rates span the default year range; the handler is attached at once because
            // UpdateParameters below reads these intervals, and later edits must rebuild delta and
            // tc.
            _incidenceModelDiagnosisRates = new DiagnosisRatesModel(_incidenceModelMinYear, _incidenceModelMaxYear, 4, 0);
            _incidenceModelDiagnosisRates.Intervals.CollectionChanged += Intervals_CollectionChanged;
            // Receives this model; the callers of this constructor set its ranges and validate
            // afterwards.
            _consistencyRules = new ConsistencyRulesModel(this);
            _incidenceModelCountry = COUNTRY;
            _incidenceModelBSRun = false;
            _incidenceModelBSIterCount = 0;
            _incidenceModelBSStartIter = 0;
            _incidenceModelLHSRun = false;
            _incidenceModelLHSStartIter = 0;
            // ### London Models
            _londonModelMinYear = MIN_YEAR;
            _londonModelMaxYear = MAX_YEAR;
            // ### Incidence Model Advanced
            _incidenceModelDelta4Fac = 0;
            _incidenceModelMaxIncCorr = true;
            _incidenceModelSplineType = IncidenceCurveType.B_SPLINES;
            // ### London Models Advanced
            _londonModelBSIterCount = 50000;
            _londonModelRateW = 2.0;
            // A model built from defaults counts as unsaved; FromXElement clears the flag once
            // loading has finished.
            _hasChanged = true;
            //Call to this function to initialize the rest of the class fields
            UpdateParameters();
        }

        /**
         * Class contructor function when generating a new HIV model
         **/
        public HivModel(bool isIncidenceMethodEnabled, bool isIncidenceMethodFullData, bool isLondonType1MethodEnabled, bool isLondonType2MethodEnabled,
            string inputDataPath, string outputResultsPath, Dictionary<string, Tuple<string, ushort, ushort>> incidenceMinMaxYears,
            DiagnosisRatesModel diagnosisRatesModel, List<string> riskCategoryNames, IncidencePopulationDataManager incidencePopulationDataMgr,
            LondonPopulationDataManager londonPopulationType1DataMgr, LondonPopulationDataManager londonPopulationType2DataMgr, Dictionary<string, Tuple<string, ushort, ushort>> londonMinMaxYears) : this()
        {
            // ### Incidence Model
            _incidenceModelRun = isIncidenceMethodEnabled;
            // Both constructors leave FullData at true unless the caller or the file says
            // otherwise.
            _incidenceModelFullData = isIncidenceMethodFullData;
            // ### London Models
            _londonModelRun = isLondonType1MethodEnabled | isLondonType2MethodEnabled;
            // The general London flag is on when either type is enabled.
            _londonType1ModelRun = isLondonType1MethodEnabled;
            _londonType2ModelRun = isLondonType2MethodEnabled;
            // ### Generic
            _canRunIncidenenceMethod = isIncidenceMethodEnabled;
            _canRunLondonType1Method = isLondonType1MethodEnabled;
            _canRunLondonType2Method = isLondonType2MethodEnabled;
            _inputDataPath = inputDataPath;
            _outputResultsPath = outputResultsPath;
            // ### Incidence Model
            if (_canRunIncidenenceMethod)
            {
                // When incidence is enabled the dictionary has to contain the keys "All", "HIV",
                // "HIVCD4", "AIDS" and "HIVAIDS", or the lookup throws; Item2 is taken as the
                // first year and Item3 as the last.
                _incidenceModelMinYear = incidenceMinMaxYears["All"].Item2;
                _incidenceModelMaxYear = incidenceMinMaxYears["All"].Item3;
                _incidenceModelMinFitPos = incidenceMinMaxYears["HIV"].Item2;
                _incidenceModelMaxFitPos = incidenceMinMaxYears["HIV"].Item3;
                _incidenceModelMinFitCD4 = incidenceMinMaxYears["HIVCD4"].Item2;
                _incidenceModelMaxFitCD4 = incidenceMinMaxYears["HIVCD4"].Item3;
                _incidenceModelMinFitAIDS = incidenceMinMaxYears["AIDS"].Item2;
                _incidenceModelMaxFitAIDS = incidenceMinMaxYears["AIDS"].Item3;
                _incidenceModelMinFitHIVAIDS = incidenceMinMaxYears["HIVAIDS"].Item2;
                _incidenceModelMaxFitHIVAIDS = incidenceMinMaxYears["HIVAIDS"].Item3;
                // The caller's rates replace the default instance and get their own handler; with
                // incidence disabled the default rates stay.
                _incidenceModelDiagnosisRates = diagnosisRatesModel;
                _incidenceModelDiagnosisRates.Intervals.CollectionChanged += Intervals_CollectionChanged; 
            }
            // ### London Models
            if (_canRunLondonType1Method || _canRunLondonType2Method)
            {
                // London methods use only the "All" range; other keys are ignored.
                _londonModelMinYear = londonMinMaxYears["All"].Item2;
                _londonModelMaxYear = londonMinMaxYears["All"].Item3;
            }
            // ### Population Data
            this._incidencePopulationDataMgr = incidencePopulationDataMgr;
            // Stored as given, without reloading or validating the data.
            this._londonPopulationType1DataMgr = londonPopulationType1DataMgr;
            this._londonPopulationType2DataMgr = londonPopulationType2DataMgr;
            // ### Risk Groups
            //Set up the HIVSubModels collection (one per RiskGroup) by leaving only one RiskCategory in the CatN Collection value
            this._hivSubModels = new ObservableCollection<HivSubModel>();
            // Each risk category becomes its own group that lists every category but flags only
            // itself; for names A and B, group A flags A but not B, group B flags B but not A, and
            // the block below adds "All" with both flagged.
            foreach (string riskCategoryName in riskCategoryNames)
            {
                ObservableCollection<RiskCategoryModel> riskCategoryModelList = new ObservableCollection<RiskCategoryModel>();
                // Create a new category here only for the selected name
                // With this, compute the small dataset per investigated subcategory
                foreach (string categoryName in riskCategoryNames)
                {
                    riskCategoryModelList.Add(new RiskCategoryModel(categoryName, categoryName == riskCategoryName));
                }
                RiskGroupModel riskGroup = new RiskGroupModel(riskCategoryName, true, riskCategoryModelList);
                // Third and fourth arguments take the positions that FromXElement fills with the
                // cumulative-format flag and the fit minimum year.
                HivSubModel hivSubModel = new HivSubModel(riskGroup, this, true, 0);
                // Call here, and then add the latest one
                AddHivSubModel(hivSubModel);
            }
            // Add another HIV Group with all risk categories
            if (riskCategoryNames.Count > 1)
            {
                // The combined "All" group is added only when there are at least two categories,
                // since with one it would repeat that category's own group.
                ObservableCollection<RiskCategoryModel> riskCategoryModelList = new ObservableCollection<RiskCategoryModel>();
                foreach (string categoryName in riskCategoryNames)
                {
                    riskCategoryModelList.Add(new RiskCategoryModel(categoryName, true));
                }
                RiskGroupModel riskGroup = new RiskGroupModel("All", true, riskCategoryModelList);
                HivSubModel hivSubModel = new HivSubModel(riskGroup, this, true, 0);
                // Call here, and then add the latest one
                AddHivSubModel(hivSubModel);
            }
            // Assigned straight to the field, so the CurrentHivSubModel setter is not run and
            // IsSelected is not set; First throws if riskCategoryNames was empty.
            _currentHivSubModel = _hivSubModels.First();
            //Call to this to initialize the rest of the variables
            UpdateParameters();
            //Finally set validation ranges
            _consistencyRules.SetRanges(new Interval(_incidenceModelMinYear, _incidenceModelMaxYear), new Interval(_incidenceModelMinYear, _incidenceModelMaxYear), new Interval(_incidenceModelMinFitPos, _incidenceModelMaxFitPos), new Interval(_incidenceModelMinFitPos, _incidenceModelMaxFitPos), new Interval(_incidenceModelMinFitCD4, _incidenceModelMaxFitCD4), new Interval(_incidenceModelMinFitCD4, _incidenceModelMaxFitCD4));
            // SetRanges above receives the full year range, the HIV fit range and the CD4 fit
            // range, each twice, and has to run before Validate; HasChanged is still true from the
            // private constructor, so a new model counts as unsaved.
            _consistencyRules.Validate();
        }

        /// <summary>
        /// Parses the whole file with XDocument.Load, which throws on a missing file or malformed
        /// XML, and hands the "Model" root element to FromXElement together with the path, which
        /// becomes the base for relative data paths.
        /// </summary>
        public static HivModel LoadFromFile(string inputFileName)
        {
            XDocument xDoc = XDocument.Load(inputFileName);
            XElement rootElem = xDoc.Element("Model");
            HivModel newHivModel = FromXElement(rootElem, inputFileName);
            return newHivModel;
        }

        /// <summary>
        /// Starts from the private constructor's defaults and overwrites each value whose element
        /// is present, in this order: version, Meta (which also loads the data managers),
        /// IncidenceModel, LHS, LondonModel; then rebuilds derived arrays, sets the run flags from
        /// data validity, validates the ranges and only then builds the sub models, since their
        /// default fit year depends on the fit ranges already read. It ends by clearing HasChanged.
        /// </summary>
        public static HivModel FromXElement(XElement rootElem, string inputFileName)
        {
            HivModel newHivModel = new HivModel();
            // Has to be set before InputDataPath is read, because AbsoluteInputDataPath resolves
            // relative paths against this file's directory.
            newHivModel._inputFileName = inputFileName;
             
            // Get loaded version
            ushort loadedFileVersion = 1;
            // Files without a FileVersion element count as version 1.
            XElement fileVersionElem = rootElem.Element("FileVersion");
            if (fileVersionElem != null)
            {
                // Convert.ToUInt16 throws on text that is not a number in range.
                loadedFileVersion = Convert.ToUInt16(fileVersionElem.Value);
            }
            // True only for files at the current version; each HivSubModel below receives it, so
            // sub models of version 1 files are built with false.
            bool cumulativeModelFormat = loadedFileVersion == CURRENT_FILE_VERSION;
            // Only warns the user through a modal dialog; the upgrade itself amounts to every
            // missing element keeping its default.
            UpgradeModelFile(loadedFileVersion, CURRENT_FILE_VERSION);


            // Parse GENERAL PARAMETERS
            XElement metaRootElem = rootElem.Element("Meta");
            if (metaRootElem != null)
            {
                XElement child;

                child = metaRootElem.Element("Name");
                if (child != null)
                    newHivModel._name = child.Value;

                child = metaRootElem.Element("Author");
                if (child != null)
                    newHivModel._author = child.Value;

                child = metaRootElem.Element("Description");
                if (child != null)
                    newHivModel._description = child.Value;

                child = metaRootElem.Element("InputDataPath");
                if (child != null)
                {
                    // Goes through the property setter, which marks the model as changed, hence
                    // the reset at the end; the three managers are then loaded from the resolved
                    // absolute directory.
                    newHivModel.InputDataPath = child.Value;
                    // Load the incidence data files from the input directory
                    newHivModel._incidencePopulationDataMgr = IncidencePopulationDataManager.LoadData(newHivModel.AbsoluteInputDataPath);
                    // Now London Models
                    newHivModel._londonPopulationType1DataMgr = LondonPopulationDataManager.LoadData(newHivModel.AbsoluteInputDataPath, LondonPopulationDataManager.DataType.AIDS);
                    // Both London managers read the same directory and differ only in the data
                    // type requested.
                    newHivModel._londonPopulationType2DataMgr = LondonPopulationDataManager.LoadData(newHivModel.AbsoluteInputDataPath, LondonPopulationDataManager.DataType.HIV_RELATED_SYMPTOMS);
                }

                child = metaRootElem.Element("OutputResultsPath");
                if (child != null)
                    newHivModel._outputResultsPath = child.Value;
            }

            // Parse INCIDENCE MODEL PARAMETERS
            XElement incidenceModelRootElem = rootElem.Element("IncidenceModel");
            if (incidenceModelRootElem != null)
            {
                XElement child;

                // A stored true is ANDed with the incidence data validation, so a run stays off
                // when its data failed validation.
                child = incidenceModelRootElem.Element("Run");
                if (child != null)
                    newHivModel._incidenceModelRun = Convert.ToBoolean(child.Value) && newHivModel._incidencePopulationDataMgr.ValidationDetails.IsValid;

                // These years are written straight into fields, so the IncidenceModelMaxYear
                // setter's clamping of the fit maxima and its push to the diagnosis rates do not
                // happen during loading.
                child = incidenceModelRootElem.Element("MinYear");
                if (child != null)
                    newHivModel._incidenceModelMinYear = Convert.ToUInt16(child.Value);

                child = incidenceModelRootElem.Element("MaxYear");
                if (child != null)
                    newHivModel._incidenceModelMaxYear = Convert.ToUInt16(child.Value);

                child = incidenceModelRootElem.Element("MinFitPos");
                if (child != null)
                    newHivModel._incidenceModelMinFitPos = Convert.ToUInt16(child.Value);

                child = incidenceModelRootElem.Element("MaxFitPos");
                if (child != null)
                    newHivModel._incidenceModelMaxFitPos = Convert.ToUInt16(child.Value);

                child = incidenceModelRootElem.Element("MinFitCD4");
                if (child != null)
                    newHivModel._incidenceModelMinFitCD4 = Convert.ToUInt16(child.Value);

                child = incidenceModelRootElem.Element("MaxFitCD4");
                if (child != null)
                    newHivModel._incidenceModelMaxFitCD4 = Convert.ToUInt16(child.Value);

                child = incidenceModelRootElem.Element("MinFitAIDS");
                if (child != null)
                    newHivModel._incidenceModelMinFitAIDS = Convert.ToUInt16(child.Value);

                child = incidenceModelRootElem.Element("MaxFitAIDS");
                if (child != null)
                    newHivModel._incidenceModelMaxFitAIDS = Convert.ToUInt16(child.Value);

                child = incidenceModelRootElem.Element("MinFitHIVAIDS");
                if (child != null)
                    newHivModel._incidenceModelMinFitHIVAIDS = Convert.ToUInt16(child.Value);

                child = incidenceModelRootElem.Element("MaxFitHIVAIDS");
                if (child != null)
                    newHivModel._incidenceModelMaxFitHIVAIDS = Convert.ToUInt16(child.Value);

                child = incidenceModelRootElem.Element("DiagnosisRates");
                if (child != null)
                {
                    // Needs the MinYear and MaxYear read above, which is why those elements are
                    // parsed first; the new instance then gets its own change handler.
                    newHivModel._incidenceModelDiagnosisRates = DiagnosisRatesModel.FromXElement(newHivModel._incidenceModelMinYear, newHivModel._incidenceModelMaxYear, child);
                    newHivModel._incidenceModelDiagnosisRates.Intervals.CollectionChanged += newHivModel.Intervals_CollectionChanged;
                }

                child = incidenceModelRootElem.Element("Country");
                if (child != null)
                {
                    // Older files store "None", which is replaced by the default country.
                    string country = child.Value;
                    // Added to support old output files
                    if (country.Equals("None"))
                    {
                        country = COUNTRY;
                    }
                    newHivModel._incidenceModelCountry = country;
                }

                child = incidenceModelRootElem.Element("KnotsCount");
                if (child != null)
                    newHivModel._incidenceModelKnotsCount = Convert.ToUInt16(child.Value);

                child = incidenceModelRootElem.Element("StartIncZero");
                if (child != null)
                    newHivModel._incidenceModelStartIncZero = Convert.ToBoolean(child.Value);

                // Compared after upper-casing; "Negative binomial", as ToXElement writes it, falls
                // to NEGATIVE_BINOMIAL like any other text that is not "POISSON".
                child = incidenceModelRootElem.Element("DistributionFit");
                if (child != null)
                    newHivModel._incidenceModelDistributionFit = (child.Value.ToUpper().Equals("POISSON") ? DistributionType.POISSON : DistributionType.NEGATIVE_BINOMIAL);

                // Doubles are parsed with the invariant culture, matching the culture-independent
                // text that XElement writes for them, so values round-trip on any locale.
                child = incidenceModelRootElem.Element("RDisp");
                if (child != null)
                    newHivModel._incidenceModelRDisp = Convert.ToDouble(child.Value, CultureInfo.InvariantCulture);

                // Unlike its siblings, Bootstrap is read without a null check, so it has to be
                // present whenever IncidenceModel is.
                XElement incidenceModelBootstrapElem = incidenceModelRootElem.Element("Bootstrap");
                // Goes through the property setter so that _incidenceModelBSRun is derived from
                // the count, since the run flag itself is not stored.
                child = incidenceModelBootstrapElem.Element("IterCount");
                if (child != null)
                    newHivModel.IncidenceModelBSIterCount = Convert.ToUInt16(child.Value);

                child = incidenceModelBootstrapElem.Element("StartIter");
                if (child != null)
                    newHivModel._incidenceModelBSStartIter = Convert.ToUInt16(child.Value);

                child = incidenceModelRootElem.Element("Delta4Fac");
                if (child != null)
                    newHivModel._incidenceModelDelta4Fac = Convert.ToDouble(child.Value, CultureInfo.InvariantCulture);

                child = incidenceModelRootElem.Element("MaxIncCorr");
                if (child != null)
                    newHivModel._incidenceModelMaxIncCorr = Convert.ToBoolean(child.Value);

                // "M-splines", as written by ToXElement, upper-cases to "M-SPLINES"; anything else
                // becomes B_SPLINES.
                child = incidenceModelRootElem.Element("SplineType");
                if (child != null)
                    newHivModel._incidenceModelSplineType = (child.Value.ToUpper().Equals("M-SPLINES") ? IncidenceCurveType.M_SPLINES : IncidenceCurveType.B_SPLINES);
				
				// Absent in files that predate this element, which then keep the default of true.
				child = incidenceModelRootElem.Element("FullData");
                if (child != null)
					newHivModel._incidenceModelFullData = Convert.ToBoolean(child.Value);
            }

            //LHS
            XElement lhsRootElem = incidenceModelRootElem?.Element("LHS");
            // LHS sits inside IncidenceModel; the null-conditional lookup gives null when
            // IncidenceModel is absent, and the block is skipped.
            if (lhsRootElem != null)
            {
                XElement child;

                child = lhsRootElem.Element("Run");
                if (child != null)
                    newHivModel._incidenceModelLHSRun = Convert.ToBoolean(child.Value);

                child = lhsRootElem.Element("StartIter");
                if (child != null)
                    newHivModel._incidenceModelLHSStartIter = Convert.ToUInt16(child.Value);
            }

            // Parse LONDON MODEL PARAMETERS
            XElement londonModelRootElem = rootElem.Element("LondonModel");
            if (londonModelRootElem != null)
            {
                XElement child;
                
                // Read as stored, not recomputed from RunType1 and RunType2.
                child = londonModelRootElem.Element("Run");
                if (child != null)
                    newHivModel._londonModelRun = Convert.ToBoolean(child.Value);

                child = londonModelRootElem.Element("RunType1");
                if (child != null)
                    newHivModel._londonType1ModelRun = Convert.ToBoolean(child.Value);

                child = londonModelRootElem.Element("RunType2");
                if (child != null)
                    newHivModel._londonType2ModelRun = Convert.ToBoolean(child.Value);

                child = londonModelRootElem.Element("MinYear");
                if (child != null)
                    newHivModel._londonModelMinYear = Convert.ToUInt16(child.Value);

                child = londonModelRootElem.Element("MaxYear");
                if (child != null)
                    newHivModel._londonModelMaxYear = Convert.ToUInt16(child.Value);

                // Read as a ushort, so the value has to lie between 0 and 65535; the default is
                // 50000.
                child = londonModelRootElem.Element("BootstrapIterCount");
                if (child != null)
                    newHivModel._londonModelBSIterCount = Convert.ToUInt16(child.Value);

                child = londonModelRootElem.Element("RateW");
                if (child != null)
                    newHivModel._londonModelRateW = Convert.ToDouble(child.Value, CultureInfo.InvariantCulture);
            }
            //Call to this function to initialize the rest of the class fields
            newHivModel.UpdateParameters();
            // Applied after UpdateParameters: the run flag is ANDed once more with the data
            // validity, and every can-run flag comes from its data manager, whatever the file
            // says.
            newHivModel._incidenceModelRun = newHivModel._incidenceModelRun && newHivModel._incidencePopulationDataMgr.IsValid;
            newHivModel._canRunIncidenenceMethod = newHivModel._incidencePopulationDataMgr.IsValid;
            newHivModel._canRunLondonType1Method = newHivModel._londonPopulationType1DataMgr.IsValid;
            newHivModel._canRunLondonType2Method = newHivModel._londonPopulationType2DataMgr.IsValid;

            //Finally set validation ranges
            newHivModel._consistencyRules.SetRanges(new Interval(newHivModel._incidenceModelMinYear, newHivModel._incidenceModelMaxYear), 
                                                    new Interval(newHivModel._incidenceModelMinYear, newHivModel._incidenceModelMaxYear), 
                                                    new Interval(newHivModel._incidenceModelMinFitPos, newHivModel._incidenceModelMaxFitPos), 
                                                    new Interval(newHivModel._incidenceModelMinFitPos, newHivModel._incidenceModelMaxFitPos), 
                                                    new Interval(newHivModel._incidenceModelMinFitCD4, newHivModel._incidenceModelMaxFitCD4),
                                                    new Interval(newHivModel._incidenceModelMinFitCD4, newHivModel._incidenceModelMaxFitCD4));
            // Ranges come from the years just loaded, so validation sees the file's values rather
            // than the defaults.
            newHivModel._consistencyRules.Validate();
            //Risk groups
            if (metaRootElem != null)
            {
                // When Meta exists, RiskGroups is read without a null check; the sub model
                // collection is rebuilt only in this branch.
                XElement riskCategoriesElems = metaRootElem.Element("RiskGroups");
                IEnumerable<XElement> riskCategoryElements = riskCategoriesElems.Elements("RiskGroup");
                newHivModel._hivSubModels = new ObservableCollection<HivSubModel>();
                foreach (XElement riskCategoryElement in riskCategoryElements)
                {
                    RiskGroupModel riskGroup = RiskGroupModel.FromXElement(riskCategoryElement, newHivModel);
                    // Files without FitMinYear fall back to GetDefaultFitMinYear, which reads the
                    // fit ranges parsed above.
                    ushort minYearInterval = 0;
                    XElement child = riskCategoryElement.Element("FitMinYear");
                    if (child != null)
                    {
                        minYearInterval = Convert.ToUInt16(child.Value);
                    }
                    else
                    {
                        minYearInterval = newHivModel.GetDefaultFitMinYear();
                    }
                    var hivSubModel = new HivSubModel(riskGroup, newHivModel, cumulativeModelFormat, minYearInterval);
                    newHivModel.AddHivSubModel(hivSubModel);
                }
                // Throws when RiskGroups holds no RiskGroup element.
                newHivModel._currentHivSubModel = newHivModel._hivSubModels.First();
            }
            // Cleared last, because setters used while loading (InputDataPath,
            // IncidenceModelBSIterCount) and the private constructor all left it true.
            newHivModel.HasChanged = false;
            return newHivModel;
        }

        /**
         * Build a XML comporable structure (XElement) id order to save the CURRENT HIV model into a result file
         **/
        public XElement ToXElement()
        {
            // Mirrors the layout FromXElement reads; FileVersion is always the current version, so
            // a re-saved older file loads later without the warning and with the cumulative format
            // flag.
            XElement rootElem = new XElement("Model");
            // File Version
            rootElem.Add(new XElement("FileVersion", CURRENT_FILE_VERSION));
            // Meta
            XElement metaRootElem = new XElement("Meta");
            metaRootElem.Add(new XElement("Name", this.Name));
            metaRootElem.Add(new XElement("Author", this.Author));
            metaRootElem.Add(new XElement("Description", this.Description));
            metaRootElem.Add(new XElement("InputDataPath", this.InputDataPath));
            metaRootElem.Add(new XElement("OutputResultsPath", this.OutputResultsPath));
            // Develop risk groups categories
            XElement riskCategoriesElem = new XElement("RiskGroups");
            // Each sub model contributes its risk group element plus a FitMinYear child, which the
            // loader reads back instead of computing the default.
            foreach (HivSubModel hivSubModel in _hivSubModels)
            {
                XElement riskGroupElem = hivSubModel.RiskGroup.ToXElement();
                riskGroupElem.Add(new XElement("FitMinYear", hivSubModel.RunIncidenceModelFitMinYear));
                riskCategoriesElem.Add(riskGroupElem);
            }
            metaRootElem.Add(riskCategoriesElem);
            rootElem.Add(metaRootElem);
            // Incidence Model
            XElement incidenceModelRootElem = new XElement("IncidenceModel");
            incidenceModelRootElem.Add(new XElement("Run", this.IncidenceModelRun));
            incidenceModelRootElem.Add(new XElement("MinYear", this.IncidenceModelMinYear));
            incidenceModelRootElem.Add(new XElement("MaxYear", this.IncidenceModelMaxYear));
            incidenceModelRootElem.Add(new XElement("MinFitPos", this.IncidenceModelMinFitPos));
            incidenceModelRootElem.Add(new XElement("MaxFitPos", this.IncidenceModelMaxFitPos));
            incidenceModelRootElem.Add(new XElement("MinFitCD4", this.IncidenceModelMinFitCD4));
            incidenceModelRootElem.Add(new XElement("MaxFitCD4", this.IncidenceModelMaxFitCD4));
            incidenceModelRootElem.Add(new XElement("MinFitAIDS", this.IncidenceModelMinFitAIDS));
            incidenceModelRootElem.Add(new XElement("MaxFitAIDS", this.IncidenceModelMaxFitAIDS));
            incidenceModelRootElem.Add(new XElement("MinFitHIVAIDS", this.IncidenceModelMinFitHIVAIDS));
            incidenceModelRootElem.Add(new XElement("MaxFitHIVAIDS", this.IncidenceModelMaxFitHIVAIDS));
            incidenceModelRootElem.Add(_incidenceModelDiagnosisRates.ToXElement());
            incidenceModelRootElem.Add(new XElement("Country", this.IncidenceModelCountry));
            incidenceModelRootElem.Add(new XElement("KnotsCount", this.IncidenceModelKnotsCount));
            incidenceModelRootElem.Add(new XElement("StartIncZero", this.IncidenceModelStartIncZero));
            // Written as "Poisson" or "Negative binomial"; the loader only tests for POISSON.
            incidenceModelRootElem.Add(new XElement("DistributionFit", (this.IncidenceModelDistributionFit == DistributionType.POISSON) ? "Poisson" : "Negative binomial"));
            incidenceModelRootElem.Add(new XElement("RDisp", this.IncidenceModelRDisp));
            incidenceModelRootElem.Add(new XElement("Delta4Fac", this.IncidenceModelDelta4Fac));
            incidenceModelRootElem.Add(new XElement("MaxIncCorr", this.IncidenceModelMaxIncCorr));
            // Written as "B-splines" or "M-splines"; the loader only tests for M-SPLINES.
            incidenceModelRootElem.Add(new XElement("SplineType", (this._incidenceModelSplineType == IncidenceCurveType.B_SPLINES) ? "B-splines" : "M-splines"));
			incidenceModelRootElem.Add(new XElement("FullData", this._incidenceModelFullData));
            // IncidenceModelBSRun is not written; loading derives it again from IterCount.
            XElement incidenceModelBootstrapElem = new XElement("Bootstrap");
            incidenceModelBootstrapElem.Add(new XElement("IterCount", this.IncidenceModelBSIterCount));
            incidenceModelBootstrapElem.Add(new XElement("StartIter", this.IncidenceModelBSStartIter));
            incidenceModelRootElem.Add(incidenceModelBootstrapElem);
            // LHS
            XElement incidenceModelLHSElem = new XElement("LHS");
            // Nested inside IncidenceModel, where the loader looks for it.
            incidenceModelLHSElem.Add(new XElement("Run", this.IncidenceModelLHSRun));
            incidenceModelLHSElem.Add(new XElement("StartIter", this.IncidenceModelLHSStartIter));
            incidenceModelRootElem.Add(incidenceModelLHSElem);
            rootElem.Add(incidenceModelRootElem);
            // London Model
            XElement londonModelRootElem = new XElement("LondonModel");
            // All three London flags are stored independently and read back unchanged.
            londonModelRootElem.Add(new XElement("Run", this.LondonModelRun));
            londonModelRootElem.Add(new XElement("RunType1", this.LondonType1ModelRun));
            londonModelRootElem.Add(new XElement("RunType2", this.LondonType2ModelRun));
            londonModelRootElem.Add(new XElement("MinYear", this.LondonModelMinYear));
            londonModelRootElem.Add(new XElement("MaxYear", this.LondonModelMaxYear));
            londonModelRootElem.Add(new XElement("BootstrapIterCount", this.LondonModelBSIterCount));
            londonModelRootElem.Add(new XElement("RateW", this.LondonModelRateW));
            rootElem.Add(londonModelRootElem);
            return rootElem;
        }

        /**
         * Save the content of the model to a file (XML format)
         * **/
        public void Save()
        {
            // Without a file name the user picks one; cancelling leaves the name empty and the
            // second check then skips saving.
            if (String.IsNullOrWhiteSpace(InputFileName))
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.DefaultExt = ".xml";
                saveFileDialog.Filter = "XML Steering files (*.xml)|*.xml";
                if (saveFileDialog.ShowDialog() == true)
                    InputFileName = saveFileDialog.FileName;
            }
            // Setting InputFileName above also moves the base directory used for resolving
            // relative paths.
            if (!String.IsNullOrWhiteSpace(InputFileName))
            {
                try
                {
                    XDocument xDoc = new XDocument();
                    xDoc.Add(this.ToXElement());
                    xDoc.Save(InputFileName);
                    // Cleared only after the write succeeds.
                    HasChanged = false;
                }
                catch(Exception ex)
                {
                    // Any failure is reported in a message box and HasChanged keeps its value, so
                    // the model still counts as unsaved.
                    MessageBox.Show(ex.Message);
                }
            }
        }
        /// <summary>
        /// Rebuilds delta, tc and the interval count first, then theta; callers run it after
        /// writing fields directly, since only some setters trigger these rebuilds.
        /// </summary>
        public void UpdateParameters()
        {
            UpdateIntervalParameters();
            UpdateTheta();
        }
        // GENERAL METHODS
        public string InputFileName
        {
            get { return _inputFileName; }
            // Uses SetProperty directly, so changing the file name alone does not mark the model
            // as changed.
            set { SetProperty(ref _inputFileName, value); }
        }
        public string Name
        {
            get { return _name; }
            // Like most settings below, changes go through SetPropertyLocal, which also sets
            // HasChanged.
            set { SetPropertyLocal(ref _name, value); }
        }
        public string Author
        {
            get { return _author; }
            set { SetPropertyLocal(ref _author, value); }
        }
        public string Description
        {
            get { return _description; }
            set { SetPropertyLocal(ref _description, value); }
        }
        public string InputDataPath
        {
            get { return _inputDataPath; }
            set { SetPropertyLocal(ref _inputDataPath, value); }
        }
        /// <summary>
        /// Resolved on every read through GetAbsolutePath; for a steering file models/run.xml and a
        /// data path "data", it returns the full path of models/data.
        /// </summary>
        public string AbsoluteInputDataPath
        {
            get { return GetAbsolutePath(_inputDataPath); }
        }
        public string OutputResultsPath
        {
            get { return _outputResultsPath; }
            set { SetPropertyLocal(ref _outputResultsPath, value); }
        }
        public string AbsoluteOutputResultsPath
        {
            get { return GetAbsolutePath(_outputResultsPath); }
        }
        public HivSubModel CurrentHivSubModel
        {
            get { return _currentHivSubModel; }
            set
            {
                SetProperty(ref _currentHivSubModel, value);
                // Runs even when the same sub model is assigned again; the previously current sub
                // model's flag is not cleared here.
                _currentHivSubModel.IsSelected = true;
            }
        }

        /// <summary>
        /// Appends the smallest counter, starting at 1, whose name is not yet used; for "MSM" with
        /// "MSM 1" taken, the result is "MSM 2". An empty name falls back to "new name " plus a
        /// space, giving "new name  1". Only exact matches count as used.
        /// </summary>
        public string GenerateNewRiskGroupName(string oldRiskGroupName)
        {
            string newPrefixName = oldRiskGroupName != "" ? oldRiskGroupName : "new name ";
            ushort counter = 1;
            while (this._usedRiskGroupsNames.Contains(newPrefixName + " " + counter))
            {
                counter++;
            }
            return newPrefixName + " " + counter;
        }

        public void AddHivSubModel(HivSubModel hivSubModel)
        {
            // The collection and the name list are updated together so that
            // GenerateNewRiskGroupName sees every sub model's name; duplicates are not checked.
            this._hivSubModels.Add(hivSubModel);
            this._usedRiskGroupsNames.Add(hivSubModel.Name);
        }

        /// <summary>
        /// After removal the neighbour before the deleted one becomes current; deleting index 2 of
        /// four selects index 1, while deleting index 0 selects the item that moved into index 0.
        /// </summary>
        public void DeleteHivSubModel(HivSubModel hivSubModel)
        {
            int oldHivSubModelIndex = this._hivSubModels.IndexOf(hivSubModel);
            this._hivSubModels.Remove(hivSubModel);
            // List.Remove drops only the first matching name.
            this._usedRiskGroupsNames.Remove(hivSubModel.Name);
            this.CurrentHivSubModel = this._hivSubModels[oldHivSubModelIndex > 0 ? oldHivSubModelIndex - 1 : oldHivSubModelIndex];
        }

        public ObservableCollection<HivSubModel> HivSubModels { get { return this._hivSubModels; } }

        public bool CanDeleteSelectedHivSubModel
        {
            // Deletion is allowed only while more than one sub model exists, which keeps
            // DeleteHivSubModel from indexing an empty collection.
            get { return this._hivSubModels.Count > 1; }
        }

        public bool IncidenceModelRun
        {
            get { return _incidenceModelRun; }
            set { SetPropertyLocal(ref _incidenceModelRun, value); }
        }

        public bool IncidenceModelFullData
        {
            get { return _incidenceModelFullData; }
            set { SetPropertyLocal(ref _incidenceModelFullData, value); }
        }
        public bool LondonModelRun
        {
            get { return _londonModelRun; }
            set { SetPropertyLocal(ref _londonModelRun, value); }
        }
        public bool LondonType1ModelRun
        {
            get { return _londonType1ModelRun; }
            set { SetPropertyLocal(ref _londonType1ModelRun, value); }
        }
        public bool LondonType2ModelRun
        {
            get { return _londonType2ModelRun; }
            set { SetPropertyLocal(ref _londonType2ModelRun, value); }
        }
        public bool CanRunIncidenceMethod
        {
            get { return _canRunIncidenenceMethod; }
            set { SetPropertyLocal(ref _canRunIncidenenceMethod, value); }
        }
        public bool CanRunLondonType1Method
        {
            get { return _canRunLondonType1Method; }
            set { SetPropertyLocal(ref _canRunLondonType1Method, value); }
        }
        public bool CanRunLondonType2Method
        {
            get { return _canRunLondonType2Method; }
            set { SetPropertyLocal(ref _canRunLondonType2Method, value); }
        }
        public bool CanRunLondonMethod
        {
            // Derived on each read; it has no setter and raises no notification of its own.
            get { return _canRunLondonType1Method || _canRunLondonType2Method; }
        }
        public ushort IncidenceModelMinYear
        {
            get { return _incidenceModelMinYear; }
            set
            {
                SetPropertyLocal(ref _incidenceModelMinYear, value);
                // Keeps the diagnosis rates' year range in step with the model.
                _incidenceModelDiagnosisRates.MinYear = value;
            }
        }
        /// <summary>
        /// Besides storing the year and pushing it to the diagnosis rates, the setter lowers every
        /// fit maximum that exceeds it; with MaxYear set to 2010, a MaxFitPos of 2013 becomes 2010
        /// while 2008 is unchanged. Fit minima are left alone.
        /// </summary>
        public ushort IncidenceModelMaxYear
        {
            get { return _incidenceModelMaxYear; }
            set
            {
                SetPropertyLocal(ref _incidenceModelMaxYear, value);
                _incidenceModelDiagnosisRates.MaxYear = value;
                IncidenceModelMaxFitPos = Math.Min(IncidenceModelMaxFitPos, value);
                IncidenceModelMaxFitCD4 = Math.Min(IncidenceModelMaxFitCD4, value);
                IncidenceModelMaxFitHIVAIDS = Math.Min(IncidenceModelMaxFitHIVAIDS, value);
                IncidenceModelMaxFitAIDS = Math.Min(IncidenceModelMaxFitAIDS, value);
            }
        }
        public ushort IncidenceModelMinFitPos
        {
            get { return _incidenceModelMinFitPos; }
            set { SetPropertyLocal(ref _incidenceModelMinFitPos, value); }
        }
        public ushort IncidenceModelMaxFitPos
        {
            get { return _incidenceModelMaxFitPos; }
            set { SetPropertyLocal(ref _incidenceModelMaxFitPos, value); }
        }
        public ushort IncidenceModelMinFitCD4
        {
            get { return _incidenceModelMinFitCD4; }
            set { SetPropertyLocal(ref _incidenceModelMinFitCD4, value); }
        }
        public ushort IncidenceModelMaxFitCD4
        {
            get { return _incidenceModelMaxFitCD4; }
            set { SetPropertyLocal(ref _incidenceModelMaxFitCD4, value); }
        }
        public ushort IncidenceModelMinFitAIDS
        {
            get { return _incidenceModelMinFitAIDS; }
            set { SetPropertyLocal(ref _incidenceModelMinFitAIDS, value); }
        }
        public ushort IncidenceModelMaxFitAIDS
        {
            get { return _incidenceModelMaxFitAIDS; }
            set { SetPropertyLocal(ref _incidenceModelMaxFitAIDS, value); }
        }
        public ushort IncidenceModelMinFitHIVAIDS
        {
            get { return _incidenceModelMinFitHIVAIDS; }
            set { SetPropertyLocal(ref _incidenceModelMinFitHIVAIDS, value); }
        }
        public ushort IncidenceModelMaxFitHIVAIDS
        {
            get { return _incidenceModelMaxFitHIVAIDS; }
            set { SetPropertyLocal(ref _incidenceModelMaxFitHIVAIDS, value); }
        }
        public string IncidenceModelCountry
        {
            get { return _incidenceModelCountry; }
            set { SetPropertyLocal(ref _incidenceModelCountry, value); }
        }
        public ushort IncidenceModelKnotsCount
        {
            get { return _incidenceModelKnotsCount; }
            // Theta is rebuilt only when the count really changes; for 4 knots it becomes one row
            // of 8 ones.
            set { if (SetPropertyLocal(ref _incidenceModelKnotsCount, value)) UpdateTheta(); }
        }
        public bool IncidenceModelStartIncZero
        {
            get { return _incidenceModelStartIncZero; }
            set { SetPropertyLocal(ref _incidenceModelStartIncZero, value); }
        }
        public double IncidenceModelRDisp
        {
            get { return _incidenceModelRDisp; }
            set { SetPropertyLocal(ref _incidenceModelRDisp, value); }
        }
        public DistributionType IncidenceModelDistributionFit
        {
            get { return _incidenceModelDistributionFit; }
            set { SetPropertyLocal(ref _incidenceModelDistributionFit, value); }
        }
        public IncidenceCurveType IncidenceModelSplineType
        {
            get { return _incidenceModelSplineType; }
            set { SetPropertyLocal(ref _incidenceModelSplineType, value); }
        }
        public ushort IncidenceModelNumTimeIntervals
        {
            // Read-only; its value is set only by UpdateIntervalParameters.
            get { return _incidenceModelNumTimeIntervals; }
        }
        public ushort[,] IncidenceModelDelta
        {
            get { return _incidenceModelDelta; }
        }
        public ushort[,] IncidenceModelTheta
        {
            get { return _incidenceModelTheta; }
        }
        public ObservableCollection<LhsVarWrapper> IncidenceModelTc
        {
            get { return _incidenceModelTc; }
        }
        public DiagnosisRatesModel IncidenceModelDiagnosisRates
        {
            get { return _incidenceModelDiagnosisRates; }
            set
            {
                // A new instance needs its own change handler, and the interval parameters are
                // rebuilt from its intervals.
                if (SetPropertyLocal(ref _incidenceModelDiagnosisRates, value))
                {
                    _incidenceModelDiagnosisRates.Intervals.CollectionChanged += Intervals_CollectionChanged;
                    UpdateIntervalParameters();
                }
            }
        }
        public double IncidenceModelDelta4Fac
        {
            get { return _incidenceModelDelta4Fac; }
            set { SetPropertyLocal(ref _incidenceModelDelta4Fac, value); }
        }
        public bool IncidenceModelMaxIncCorr
        {
            get { return _incidenceModelMaxIncCorr; }
            set { SetPropertyLocal(ref _incidenceModelMaxIncCorr, value); }
        }
        public bool IncidenceModelBSRun
        {
            get { return _incidenceModelBSRun; }
            set { SetPropertyLocal(ref _incidenceModelBSRun, value); }
        }
        public ushort IncidenceModelBSIterCount
        {
            get { return _incidenceModelBSIterCount; }
            // Writes _incidenceModelBSRun directly, so the run flag follows the count (0 gives
            // false, any other value true) without its own change notification.
            set { if (SetPropertyLocal(ref _incidenceModelBSIterCount, value)) _incidenceModelBSRun = _incidenceModelBSIterCount > 0; }
        }
        public ushort IncidenceModelBSStartIter
        {
            get { return _incidenceModelBSStartIter; }
            set { SetPropertyLocal(ref _incidenceModelBSStartIter, value); }
        }
        public bool IncidenceModelLHSRun
        {
            get { return _incidenceModelLHSRun; }
            set { SetPropertyLocal(ref _incidenceModelLHSRun, value); }
        }
        public ushort IncidenceModelLHSStartIter
        {
            get { return _incidenceModelLHSStartIter; }
            set { SetPropertyLocal(ref _incidenceModelLHSStartIter, value); }
        }
        public ushort LondonModelMinYear
        {
            get { return _londonModelMinYear; }
            set { SetPropertyLocal(ref _londonModelMinYear, value); }
        }
        public ushort LondonModelMaxYear
        {
            get { return _londonModelMaxYear; }
            set { SetPropertyLocal(ref _londonModelMaxYear, value); }
        }
        public ushort LondonModelBSIterCount
        {
            get { return _londonModelBSIterCount; }
            set { SetPropertyLocal(ref _londonModelBSIterCount, value); }
        }
        public double LondonModelRateW
        {
            get { return _londonModelRateW; }
            set { SetPropertyLocal(ref _londonModelRateW, value); }
        }
        public bool HasChanged
        {
            get { return _hasChanged; }
            // Uses SetProperty rather than SetPropertyLocal, which itself sets HasChanged.
            set { SetProperty(ref _hasChanged, value); }
        }
        public IncidencePopulationDataManager IncidencePopulationDataMgr
        {
            get { return _incidencePopulationDataMgr; }
        }
        public LondonPopulationDataManager LondonPopulationType1DataMgr
        {
            get { return _londonPopulationType1DataMgr; }
        }
        public LondonPopulationDataManager LondonPopulationType2DataMgr
        {
            get { return _londonPopulationType2DataMgr; }
        }
        public ConsistencyRulesModel ConsistencyRules
        {
            get { return _consistencyRules; }
        }

        protected override void ValidateSelf()
        {
            System.IO.Path.IsPathRooted(_inputDataPath);
        }

        /// <summary>
        /// Stores the value through SetProperty, with the property name supplied by
        /// CallerMemberName, sets HasChanged only on a real change, and returns whether it changed
        /// so that setters such as IncidenceModelKnotsCount can rebuild derived data.
        /// </summary>
        private bool SetPropertyLocal<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
        {
            bool propertyChanged = SetProperty<T>(ref storage, value, propertyName);
            if (propertyChanged)
                HasChanged = propertyChanged;
            return propertyChanged;
        }
        /// <summary>
        /// Handler attached to each diagnosis rates instance; adding, removing or reordering
        /// intervals marks the model as changed and rebuilds delta, tc and the interval count.
        /// </summary>
        private void Intervals_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            HasChanged = true;
            UpdateIntervalParameters();
        }
        private void RiskCategories_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            HasChanged = true;
        }
        /// <summary>
        /// Returns the earliest start among the fit ranges that are not reversed and end no earlier
        /// than the model's first year, or 10000 when none qualifies. With the defaults (Pos and
        /// CD4 1984 to 2013, HIVAIDS 1996 to 2012, AIDS 1980 to 1995, MinYear 1980) all four
        /// qualify and the result is 1980; if the AIDS range ended before 1980 it would be skipped,
        /// giving 1984.
        /// </summary>
        public ushort GetDefaultFitMinYear()
        {
            ushort defaultFitMinYear = 10000;
            if (_incidenceModelMinFitPos <= _incidenceModelMaxFitPos && _incidenceModelMaxFitPos >= _incidenceModelMinYear)
                defaultFitMinYear = Math.Min(defaultFitMinYear, _incidenceModelMinFitPos);
            if (_incidenceModelMinFitCD4 <= _incidenceModelMaxFitCD4 && _incidenceModelMaxFitCD4 >= _incidenceModelMinYear)
                defaultFitMinYear = Math.Min(defaultFitMinYear, _incidenceModelMinFitCD4);
            if (_incidenceModelMinFitHIVAIDS <= _incidenceModelMaxFitHIVAIDS && _incidenceModelMaxFitHIVAIDS >= _incidenceModelMinYear)
                defaultFitMinYear = Math.Min(defaultFitMinYear, _incidenceModelMinFitHIVAIDS);
            if (_incidenceModelMinFitAIDS <= _incidenceModelMaxFitAIDS && _incidenceModelMaxFitAIDS >= _incidenceModelMinYear)
                defaultFitMinYear = Math.Min(defaultFitMinYear, _incidenceModelMinFitAIDS);
            return defaultFitMinYear;
        }
        private void UpdateTheta()
        {
            // One row, so theta.Length, which counts every element, equals the column count in the
            // loop below.
            ushort[,] theta = new ushort[1, _incidenceModelKnotsCount + 4];

            for (int i = 0; i < theta.Length; i++)
            {
                theta[0, i] = 1;
            }

            _incidenceModelTheta = theta;
        }
        /// <summary>
        /// Builds the delta matrix column by column from the diagnosis rate intervals and adds one
        /// tc entry per column. For a jump interval not split by CD4 and changing, followed by a
        /// non-jump interval that is changing and split by CD4, there are 3 columns: the first
        /// holds 1 in every row, the second 2, and the third 3, 4, 5 and 6 down the rows.
        /// </summary>
        private void UpdateIntervalParameters()
        {
            ObservableCollection<DiagnosisRatesIntervalModel> intervals = _incidenceModelDiagnosisRates.Intervals;
            // Jump intervals are counted because each one fills two columns.
            ushort numJumps = (ushort)intervals.Where(t => t.Jump).Count();
            _incidenceModelNumTimeIntervals = (ushort)(intervals.Count + numJumps);
            ushort[,] delta = new ushort[CD4_COUNT_CATEGORIES, _incidenceModelNumTimeIntervals];
            ObservableCollection<LhsVarWrapper> tc = new ObservableCollection<LhsVarWrapper>();
            // m is the running parameter index written into delta. Cells holding 0 share no
            // parameter, and equal nonzero values share one. column is the index being filled,
            // and it advances once per tc entry so that delta and tc stay aligned.
            ushort m = 0;
            ushort column = 0;

            for (int ii = 0; ii < intervals.Count; ii++)
            {
                DiagnosisRatesIntervalModel intvl = intervals[ii];

                if (intvl.Jump)
                {
                    // A shared index is taken once before the loop; when the interval differs by
                    // CD4, each category takes its own fresh index through ++m instead.
                    if (!intvl.DifferentByCD4)
                        m += 1;
                    for (int jj = 0; jj < CD4_COUNT_CATEGORIES; jj++)
                        delta[jj, column] = (!intvl.DifferentByCD4) ? m : ++m;
                    // The pre-increment both moves to the next column and gives the wrapper its
                    // 1-based column number; both columns of a jump carry the same start year.
                    tc.Add(new LhsVarWrapper(++column, false, intvl.StartYear));
                    if (intvl.ChangingInInterval && !intvl.DifferentByCD4)
                        m += 1;
                    // The second column of a jump holds 0 in every row when the interval is not
                    // changing, so it takes no new index.
                    for (int jj = 0; jj < CD4_COUNT_CATEGORIES; jj++)
                        delta[jj, column] = (!intvl.ChangingInInterval) ? (ushort)0 : (!intvl.DifferentByCD4) ? m : ++m;
                    tc.Add(new LhsVarWrapper(++column, false, intvl.StartYear));
                }
                else
                {
                    // A non-jump interval fills a single column, all zeros unless it is changing.
                    if (intvl.ChangingInInterval && !intvl.DifferentByCD4)
                        m += 1;
                    for (int jj = 0; jj < CD4_COUNT_CATEGORIES; jj++)
                        delta[jj, column] = (!intvl.ChangingInInterval) ? (ushort)0 : (!intvl.DifferentByCD4) ? m : ++m;
                    tc.Add(new LhsVarWrapper(++column, false, intvl.StartYear));
                }
            }
            // New arrays are assigned, so anyone still holding the previous ones keeps the old
            // values.
            _incidenceModelDelta = delta;
            _incidenceModelTc = tc;
        }
        /// <summary>
        /// Relative paths are resolved against the steering file's directory; rooted paths, and any
        /// path while no file name is set, are returned unchanged. An empty path with a file name
        /// set resolves to that file's directory.
        /// </summary>
        private string GetAbsolutePath(string inputPath)
        {
            if (_inputFileName != String.Empty && !System.IO.Path.IsPathRooted(inputPath))
            {
                string currentFilePath = System.IO.Path.GetDirectoryName(_inputFileName);
                inputPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(currentFilePath, inputPath));
            }
            return inputPath;
        }
        /// <summary>
        /// Only informs the user; it changes nothing in the data, and files with a version above
        /// the current one get no dialog.
        /// </summary>
        private static void UpgradeModelFile(ushort loadedFileVersion, ushort currentFileVersion)
        {
            // If the file is older than current version, show warning
            if (loadedFileVersion < currentFileVersion)
            {
                // Modal dialog shown while the file loads, before any of its parameters are read.
                var dialog = new FirstFloor.ModernUI.Windows.Controls.ModernDialog
                {
                    Title = "Information",
                    Content = "This file has been created with an older version of the tool.\n" + 
                              "New input parameters have been added with default values.\n" + 
                              "Please, save this model in order to preserve changes.\n" + 
                              "Results files, if any, will not be loaded.",
                    Width = 300,
                    MinWidth = 300
                };
                dialog.ShowDialog();
            }
        }

        #region Public Attributes
        /// <summary>
        /// Plain auto-property without change notification.
        /// </summary>
        public bool IsSelected { get; set; }
        #endregion
    }
}
