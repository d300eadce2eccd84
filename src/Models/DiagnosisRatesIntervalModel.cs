/*
 * Holds one time interval of diagnosis-rate settings, made up of a label, start and end years and
 * three flags, and writes them to XML. Each setter revalidates only when SetProperty reports a
 * changed value. ValidateSelf adds no checks of its own.
 */
using HivModellingTool.Utils;
using System.Xml.Linq;

namespace HivModellingTool.Models
{
    public class DiagnosisRatesIntervalModel : ValidationBase
    {
        private string _description;
        private int _startYear;
        private int _endYear;
        private bool _jump;
        private bool _changingInInterval;
        private bool _differentByCD4;

        /// <summary>
        /// Defaults to 1980–1984; DiagnosisRatesModel's repair later pulls the start to MinYear and
        /// the end to the next start or MaxYear.
        /// </summary>
        public DiagnosisRatesIntervalModel()
        {
            _description = string.Empty;
            _startYear = 1980;
            _endYear = 1984;
            _jump = false;
            _changingInInterval = false;
            _differentByCD4 = false;
        }

        public DiagnosisRatesIntervalModel(string description, int startYear, int endYear, bool jump, bool changingInInterval, bool differentByCD4)
        {
            _description = description;
            _startYear = startYear;
            _endYear = endYear;
            _jump = jump;
            _changingInInterval = changingInInterval;
            _differentByCD4 = differentByCD4;
        }

        // properties
        public string Description { get { return _description; } set { if (SetProperty(ref _description, value)) Validate(); } }
        public int StartYear { get { return _startYear; } set { if (SetProperty(ref _startYear, value)) Validate(); } }
        public int EndYear { get { return _endYear; } set { if (SetProperty(ref _endYear, value)) Validate(); } }
        public bool Jump { get { return _jump; } set { if (SetProperty(ref _jump, value)) Validate(); } }
        public bool ChangingInInterval { get { return _changingInInterval; } set { if (SetProperty(ref _changingInInterval, value)) Validate(); } }
        public bool DifferentByCD4 { get { return _differentByCD4; } set { if (SetProperty(ref _differentByCD4, value)) Validate(); } }

        // operations
        protected override void ValidateSelf()
        {
            // no problems found
        }

        /// <summary>
        /// Only the start year is written: DiagnosisRatesModel.FromXElement rebuilds each end from
        /// the next interval's start, and the last from its maxYear. Flags are written as
        /// bool.ToString text, which Convert.ToBoolean reads back.
        /// </summary>
        public XElement ToXElement()
        {
            XElement intervalElt = new XElement("Interval");
            intervalElt.Add(new XElement("Description", _description));
            intervalElt.Add(new XElement("StartYear", _startYear));
            intervalElt.Add(new XElement("Jump", _jump.ToString()));
            intervalElt.Add(new XElement("ChangingInInterval", _changingInInterval.ToString()));
            intervalElt.Add(new XElement("DifferentByCD4", _differentByCD4.ToString()));
            return intervalElt;
        }
    }
}
