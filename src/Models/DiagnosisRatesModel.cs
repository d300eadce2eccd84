/*
 * Keeps the ordered list of diagnosis-rate intervals that together cover MinYear to MaxYear, each
 * ending where the next one starts. The constructors build the list by splitting the range evenly,
 * from saved start years, or from an existing collection; FromXElement reads saved intervals and
 * passes them to the second constructor. Any collection change queues a repair on the UI
 * dispatcher that sorts by start year and restores contiguous coverage. DeleteSelected and
 * AddEmpty therefore only add or remove, and leave the rest to that repair.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using HivModellingTool.Utils;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System;


namespace HivModellingTool.Models
{
    public class DiagnosisRatesModel : ValidationBase
    {
        private ObservableCollectionEx<DiagnosisRatesIntervalModel> _intervalModels;
        private DiagnosisRatesIntervalModel _selectedInterval;
        private int _minYear;
        private int _maxYear;

        /// <summary>
        /// Splits minYear–maxYear into up to numIntervals consecutive intervals of floored equal
        /// length, at least one year each. Example: 1980–2016 with 3 gives 1980–1992, 1992–2004 and
        /// 2004–2016; with firstIntervalEndYear 2000 the first becomes 1980–2000, and the rest are
        /// 2000–2008 and 2008–2016.
        /// </summary>
        public DiagnosisRatesModel(int minYear, int maxYear, int numIntervals, int firstIntervalEndYear = 0)
        {
            _minYear = minYear;
            _maxYear = maxYear;

            _intervalModels = new ObservableCollectionEx<DiagnosisRatesIntervalModel>();
            // Attached before any items are added, so each Add below also queues a repair.
            _intervalModels.CollectionChanged += Intervals_CollectionChanged;

            int start = minYear;

            for (int i = 0; i < numIntervals; i++)
            {
                var description = "Time interval " + (i + 1);
                var first = start;
                // The remaining years are shared among the remaining intervals. For 2010–2012 with
                // 5 intervals the share floors to 0 and is raised to 1, and the loop stops after
                // two intervals once maxYear is reached.
                var numChoose = Math.Max((int)Math.Floor((double)((maxYear - first) / (numIntervals - i))), 1);
                
                var end = Math.Min(first + numChoose, maxYear);

                if (i==0 && firstIntervalEndYear > 0 && firstIntervalEndYear >= minYear)
                {
                    first = minYear;
                    end = firstIntervalEndYear;
                }

                var isFirst = i == 0;
                // Jump is true for every interval but the first.
                this._intervalModels.Add(new DiagnosisRatesIntervalModel(description, first, end, !isFirst, false, false));

                start = end;
                if (end == maxYear) break;
            }
        }

        /// <summary>
        /// Each tuple gives description, start year and the three flags; each end comes from the
        /// next tuple's start, and the last from maxYear.
        /// </summary>
        public DiagnosisRatesModel(int minYear, int maxYear, List<Tuple<string, int, bool, bool, bool>> intervals)
        {
            _minYear = minYear;
            _maxYear = maxYear;

            _intervalModels = new ObservableCollectionEx<DiagnosisRatesIntervalModel>();
            _intervalModels.CollectionChanged += Intervals_CollectionChanged;

            var count = intervals.Count();
            for (int i = 0; i < count; i++)
            {
                var item = intervals[i];
                var description = item.Item1;
                var start = item.Item2;
                var end = i == count - 1 ? maxYear : intervals[i + 1].Item2;

                var jump = item.Item3;
                var changingInInterval = item.Item4;
                var diffCD4 = item.Item5;
                _intervalModels.Add(new DiagnosisRatesIntervalModel(description, start, end, jump, changingInInterval, diffCD4));
            }
        }

        /// <summary>
        /// Uses the given collection itself and takes the bounds from its first start and last end,
        /// so the collection needs at least one interval.
        /// </summary>
        public DiagnosisRatesModel(ObservableCollectionEx<DiagnosisRatesIntervalModel> intervalModels)
        {
            _minYear = intervalModels[0].StartYear;
            _maxYear = intervalModels[intervalModels.Count-1].EndYear;

            _intervalModels = intervalModels;
            _intervalModels.CollectionChanged += Intervals_CollectionChanged;
        }

        private void Intervals_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Queued with BeginInvoke, so the repair runs after the current change completes. It
            // is skipped while monitoring is suspended, which the repair switches on while it runs
            // so collection events it causes are ignored.
            if(!_intervalModels.MonitoringSuspended)
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    _intervalModels.MonitoringSuspended = true;
                    var count = _intervalModels.Count();

                    // set first interval start year = min
                    if (count > 0)
                        _intervalModels[0].StartYear = _minYear;

                    // Example: with MinYear 1980 and MaxYear 2016, starts 1980, 2000 and 1995 sort
                    // to 1980, 1995 and 2000, and the ends become 1995, 2000 and 2016.
                    _intervalModels.Sort(a => a.StartYear, ListSortDirection.Ascending);

                    for (int i = 0; i < count; i++)
                    {
                        // Start years are clamped to MinYear and MaxYear and each end is set to the
                        // next start. This closes any gaps or overlaps left by adding, deleting or
                        // editing intervals.
                        _intervalModels[i].StartYear = Math.Min(Math.Max(_intervalModels[i].StartYear, _minYear), _maxYear);
                        if (i != count - 1)
                            _intervalModels[i].EndYear = Math.Min(_intervalModels[i + 1].StartYear, _maxYear);
                    }

                    // The last interval runs to MaxYear even when its start was clamped there,
                    // which leaves it zero-length.
                    if (count > 0)
                        _intervalModels[count - 1].EndYear = _maxYear;
                        
                    _intervalModels.MonitoringSuspended = false;

                }));
        }

        // operations
        protected override void ValidateSelf()
        {
            // no problems found
        }

        public XElement ToXElement()
        {
            XElement ratesElt = new XElement("DiagnosisRates");

            foreach (var interval in _intervalModels)
            {
                XElement intervalElt = interval.ToXElement();
                ratesElt.Add(intervalElt);
            }

            return ratesElt;
        }

        /// <summary>
        /// Missing child elements fall back to an empty description, start 0 and false flags; the
        /// repair later raises a start of 0 to minYear. Any conversion failure is shown in a
        /// message box and null is returned, so callers must handle null.
        /// </summary>
        public static DiagnosisRatesModel FromXElement(int minYear, int maxYear, XElement rootElement)
        {
            try
            {
                var intervals = new ObservableCollectionEx<DiagnosisRatesIntervalModel>();

                var intervalElements = rootElement.Elements("Interval");

                var intervalElts = new List<Tuple<string, int, bool, bool, bool>>();
                foreach (var intervalElement in intervalElements)
                {
                    var description = string.Empty;
                    var descriptionElt = intervalElement.Element("Description");
                    if (descriptionElt != null)
                        description = descriptionElt.Value;

                    var startYear = 0;
                    var startYearElt = intervalElement.Element("StartYear");
                    if (startYearElt != null)
                        startYear = Convert.ToInt32(startYearElt.Value);

                    var jump = false;
                    var jumpElt = intervalElement.Element("Jump");
                    if (jumpElt != null)
                        jump = Convert.ToBoolean(jumpElt.Value);

                    var changingInInterval = false;
                    var changingInIntervalElt = intervalElement.Element("ChangingInInterval");
                    if (changingInIntervalElt != null)
                        changingInInterval = Convert.ToBoolean(changingInIntervalElt.Value);

                    var diffByCD4 = false;
                    var diffByCD4Elt = intervalElement.Element("DifferentByCD4");
                    if (diffByCD4Elt != null)
                        diffByCD4 = Convert.ToBoolean(diffByCD4Elt.Value);

                    intervalElts.Add(new Tuple<string, int, bool, bool, bool>(description, startYear, jump, changingInInterval, diffByCD4));
                }

                return new DiagnosisRatesModel(minYear, maxYear, intervalElts);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return null;
            }
        }

        // properties
        public ObservableCollectionEx<DiagnosisRatesIntervalModel> Intervals
        {
            get { return _intervalModels; }
            set
            {
                // The repair follows the collection that is held.
                _intervalModels.CollectionChanged -= Intervals_CollectionChanged;
                SetProperty(ref _intervalModels, value);
                _intervalModels.CollectionChanged += Intervals_CollectionChanged;
            }
        }
        /// <summary>
        /// The handler ignores its arguments, so the nulls just queue a repair that clamps starts
        /// to the new minimum.
        /// </summary>
        public int MinYear { get { return _minYear; } set {SetProperty(ref _minYear, value); Intervals_CollectionChanged(null, null); } }
        public int MaxYear { get { return _maxYear; } set { SetProperty(ref _maxYear, value); } }
        public DiagnosisRatesIntervalModel SelectedInterval { get { return _selectedInterval; } set { SetProperty(ref _selectedInterval, value); } }

        // operations
        public void DeleteSelected()
        {
            // Removal fires the collection event; the repair then stretches the previous interval,
            // or the new first one, over the removed years.
            if(SelectedInterval != null)
                _intervalModels.Remove(_selectedInterval);
        }

        /// <summary>
        /// Appends a zero-length interval at the last end year; the repair then runs it to MaxYear.
        /// On an empty list the 1980–1984 default is added, and the repair turns it into
        /// MinYear–MaxYear.
        /// </summary>
        public void AddEmpty()
        {
            if(_intervalModels.Count > 0)
            {
                var last = _intervalModels.Last();
                var description = "";
                var startYear = last.EndYear;
                var endYear = last.EndYear;
                var jump = false;
                var changingInInterval = false;
                var diffCD4 = false;

                _intervalModels.Add(new DiagnosisRatesIntervalModel(description, startYear, endYear, jump, changingInInterval, diffCD4));
            }
            else
                _intervalModels.Add(new DiagnosisRatesIntervalModel());
        }
    }
}
