/*
 * Checks that the year ranges chosen for fitting the incidence model agree with each other and
 * with the years that have data, keeping one rule item per check, keyed by name. The constructor
 * registers the positive-diagnosis and CD4 checks and subscribes to the HIV model's property
 * changes. Each relevant change copies the new year into the Interval objects stored by SetRanges
 * and then reruns every registered rule through Validate. A rule writes its outcome into its item
 * as an invalid year span and a message. SetRanges must run before any year change reaches the
 * handler, because the handler writes into the stored intervals.
 */
using System.Collections.Generic;

namespace HivModellingTool.Models
{
    public class ConsistencyRulesModel
    {
        public delegate void RunConsistencyRuleDelegate();

        /// <summary>
        /// Holds the latest outcome of one rule; the properties go through SetProperty so bound
        /// views can show the flagged span and message.
        /// </summary>
        public class ConsistencyRulesItemModel : Utils.BindableBase
        {
            private ConsistencyRulesModel _parent;
            private double _invalidStart;
            private double _invalidEnd;
            private string _errorMessage;
            /// <summary>
            /// Check run by Validate; when it is null the item keeps its last result.
            /// </summary>
            private RunConsistencyRuleDelegate _consistencyRuleDelegate;

            public ConsistencyRulesItemModel(ConsistencyRulesModel parent, RunConsistencyRuleDelegate consistencyRuleDelegate)
            {
                _parent = parent;
                _consistencyRuleDelegate = consistencyRuleDelegate;

                _invalidStart = 0;
                _invalidEnd = 0;
                _errorMessage = "";
            }

            public double InvalidStart { get { return _invalidStart; } set { SetProperty(ref _invalidStart, value); } }
            public double InvalidEnd { get { return _invalidEnd; } set { SetProperty(ref _invalidEnd, value); } }
            public string ErrorMessage { get { return _errorMessage; } set { SetProperty(ref _errorMessage, value); } }

            public RunConsistencyRuleDelegate ConsistencyRuleDelegate { set { _consistencyRuleDelegate = value; } }

            public void Validate()
            {
                if (_consistencyRuleDelegate != null)
                    _consistencyRuleDelegate();
            }
        }

        private HivModel _hivModel;
        /// <summary>
        /// Each pair is a used range, the years selected in the HIV model, and a data range, the
        /// years with observations; the property handler updates the used ranges in place.
        /// </summary>
        private Interval _hivCalcUsedRange;
        private Interval _hivCalcDataRange;
        private Interval _hivPosUsedRange;
        private Interval _hivPosDataRange;
        private Interval _hivCD4UsedRange;
        private Interval _hivCD4DataRange;

        /// <summary>
        /// Keyed by rule name; each Check method looks itself up here and does nothing if its key
        /// is absent. The constructor adds HIVPos and HIVCD4.
        /// </summary>
        private Dictionary<string, ConsistencyRulesItemModel> _consistencyRules = new Dictionary<string, ConsistencyRulesItemModel>();

        public ConsistencyRulesModel(HivModel hivModel)
        {
            _consistencyRules.Add("HIVPos", new ConsistencyRulesItemModel(this, CheckHivPos));
            _consistencyRules.Add("HIVCD4", new ConsistencyRulesItemModel(this, CheckHivCD4));

            _hivModel = hivModel;
            // From here on, each change to a fitting-year property of the HIV model revalidates
            // every rule.
            _hivModel.PropertyChanged += hivModel_PropertyChanged;
        }

        private void hivModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Names are compared as plain strings; any other property is ignored and triggers no
            // validation.
            string s = e.PropertyName;
            if (s == "IncidenceModelMinYear")
            {
                // Writes into the Interval object stored by SetRanges, so a caller holding the
                // same object sees the new start too.
                _hivCalcUsedRange.Start = _hivModel.IncidenceModelMinYear;
                Validate();
            }
            else if (s == "IncidenceModelMaxYear")
            {
                _hivCalcUsedRange.End = _hivModel.IncidenceModelMaxYear;
                Validate();
            }
            else if (s == "IncidenceModelMinFitPos")
            {
                _hivPosUsedRange.Start = _hivModel.IncidenceModelMinFitPos;
                Validate();
            }
            else if (s == "IncidenceModelMaxFitPos")
            {
                _hivPosUsedRange.End = _hivModel.IncidenceModelMaxFitPos;
                Validate();
            }
            else if (s == "IncidenceModelMinFitCD4")
            {
                _hivCD4UsedRange.Start = _hivModel.IncidenceModelMinFitCD4;
                Validate();
            }
            else if (s == "IncidenceModelMaxFitCD4")
            {
                _hivCD4UsedRange.End = _hivModel.IncidenceModelMaxFitCD4;
                Validate();
            }
        }

        /// <summary>
        /// Stores the given objects themselves, not copies; HivPosRange and HivCD4Range hand back
        /// these same objects.
        /// </summary>
        public void SetRanges(Interval hivCalcRange, Interval hivCalcDataRange,
            Interval hivPosRange, Interval hivPosDataRange,
            Interval hivCD4Range, Interval hivCD4DataRange)
        {
            _hivCalcUsedRange = hivCalcRange;
            _hivCalcDataRange = hivCalcDataRange;
            _hivPosUsedRange = hivPosRange;
            _hivPosDataRange = hivPosDataRange;
            _hivCD4UsedRange = hivCD4Range;
            _hivCD4DataRange = hivCD4DataRange;
        }

        public Interval HivPosRange { get { return _hivPosUsedRange; } }
        public Interval HivCD4Range { get { return _hivCD4UsedRange; } }

        /// <summary>
        /// Each check overwrites its item's previous result, so repeated calls just recompute.
        /// </summary>
        public void Validate()
        {
            foreach (var kvp in _consistencyRules)
            {
                var ruleItem = kvp.Value;
                ruleItem.Validate();
            }
        }

        public Dictionary<string, ConsistencyRulesItemModel> ConsistencyRuleItems {  get { return _consistencyRules; } }

        public void CheckHivCalc()
        {
            ConsistencyRulesItemModel hivCalcRule = null;
            // Returns without effect unless an item under this key has been added, for example
            // through ConsistencyRuleItems.
            if (_consistencyRules.ContainsKey("HIVCalc"))
                hivCalcRule = _consistencyRules["HIVCalc"];
            else
                return;

            // Only one side is reported: a leading gap wins even when the end also overruns.
            // Example: used 1975–2020 with data 1980–2016 gives the span 1975–1980.
            if (_hivCalcUsedRange.Start < _hivCalcDataRange.Start)
            {
                hivCalcRule.InvalidStart = _hivCalcUsedRange.Start;
                hivCalcRule.InvalidEnd = _hivCalcDataRange.Start;
                hivCalcRule.ErrorMessage = "Years with no observations have been selected.\nThe tool will consider these as years with 0 diagnoses.";
            }
            else if (_hivCalcUsedRange.End > _hivCalcDataRange.End)
            {
                hivCalcRule.InvalidStart = _hivCalcDataRange.End;
                hivCalcRule.InvalidEnd = _hivCalcUsedRange.End;
                hivCalcRule.ErrorMessage = "Years with no observations have been selected.\nThe tool will consider these as years with 0 diagnoses.";
            }
            else
            {
                // 0, 0 and an empty message form the no-problem state used by every rule.
                hivCalcRule.InvalidStart = 0;
                hivCalcRule.InvalidEnd = 0;
                hivCalcRule.ErrorMessage = "";
            }
        }
        public void CheckHivPos()
        {
            ConsistencyRulesItemModel hivPosRule = null;
            if (_consistencyRules.ContainsKey("HIVPos"))
                hivPosRule = _consistencyRules["HIVPos"];
            else
                return;

            // Flags any start before 1984 unless the range is a single year lying before the
            // calculation start. Example: used 1980–1990 gives the span 1980–1984; used 1979–1979
            // with calculation start 1980 falls through to the overlap test.
            if (_hivPosUsedRange.Start < 1984 && (_hivPosUsedRange.Start != _hivPosUsedRange.End || _hivPosUsedRange.End >= _hivCalcUsedRange.Start))
            {
                hivPosRule.InvalidStart = _hivPosUsedRange.Start;
                hivPosRule.InvalidEnd = System.Math.Min(_hivPosUsedRange.End, 1984);
                hivPosRule.ErrorMessage = "There was no testing for HIV before 1984 therefore no data should be available";
            }
            else if (_hivPosUsedRange.Start <= _hivCD4UsedRange.End && _hivPosUsedRange.End >= _hivCD4UsedRange.Start)
            {
                // Reached when the two closed ranges overlap. Example: positive 1990–2000 and CD4
                // 1995–2010 give max(1990, 1994)=1994 to min(2000, 2011)=2000, one year wider on
                // each CD4 side than CheckHivCD4 reports.
                hivPosRule.InvalidStart = System.Math.Max(_hivPosUsedRange.Start, _hivCD4UsedRange.Start - 1);
                hivPosRule.InvalidEnd = System.Math.Min(_hivPosUsedRange.End, _hivCD4UsedRange.End + 1);
                hivPosRule.ErrorMessage = "Input range of \"HIV diagnoses, total\" cannot include input range of \"HIV diagnoses, by CD4 count\"";
            }
            else
            {
                hivPosRule.InvalidStart = 0;
                hivPosRule.InvalidEnd = 0;
                hivPosRule.ErrorMessage = "";
            }
        }
        public void CheckHivCD4()
        {
            ConsistencyRulesItemModel hivCD4Rule = null;
            if (_consistencyRules.ContainsKey("HIVCD4"))
                hivCD4Rule = _consistencyRules["HIVCD4"];
            else
                return;

            // Same pre-1984 test as CheckHivPos, applied to the CD4 range.
            if(_hivCD4UsedRange.Start < 1984 && (_hivCD4UsedRange.Start != _hivCD4UsedRange.End || _hivCD4UsedRange.End >= _hivCalcUsedRange.Start))
            {
                hivCD4Rule.InvalidStart = _hivCD4UsedRange.Start;
                hivCD4Rule.InvalidEnd = System.Math.Min(_hivCD4UsedRange.End, 1984);
                hivCD4Rule.ErrorMessage = "There was no testing for HIV before 1984 therefore no data should be available";
            }
            else if (_hivPosUsedRange.Start <= _hivCD4UsedRange.End && _hivPosUsedRange.End >= _hivCD4UsedRange.Start)
            {
                // The span is the plain intersection: positive 1990–2000 and CD4 1995–2010 give
                // 1995–2000.
                hivCD4Rule.InvalidStart = System.Math.Max(_hivPosUsedRange.Start, _hivCD4UsedRange.Start);
                hivCD4Rule.InvalidEnd = System.Math.Min(_hivPosUsedRange.End, _hivCD4UsedRange.End);
                hivCD4Rule.ErrorMessage = "Input range of \"HIV diagnoses, by CD4 count\" cannot include input range of \"HIV diagnoses, total\"";
            }
            else
            {
                hivCD4Rule.InvalidStart = 0;
                hivCD4Rule.InvalidEnd = 0;
                hivCD4Rule.ErrorMessage = "";
            }
        }
    }
}
