using System;
using System.Globalization;
using System.Linq;
using HivModellingTool.Utils;
using System.Xml.Linq;
using System.Windows;

namespace HivModellingTool.Models
{
    /// <summary>
    /// A model that represents the LHS variables in OptionsModel for ease of 
    /// bindings in GUI and validation check.
    /// </summary>
    public class LhsVarWrapper : ValidationBase
    {
        private int interval;

        /// <summary>
        /// degree of range
        /// </summary>
        public int Interval
        {
            get { return interval; }
            set
            {
                // Validation runs only when SetProperty reports that the value changed.
                if (base.SetProperty<int>(ref interval, value, "Interval"))
                {
                    Validate();
                }
            }
        }

        private bool lhs;
        /// <summary>
        /// an indication variable whether this variable is down-sampled using LHS.
        /// </summary>
        public bool Lhs
        {
            get { return lhs; }
            set
            {
                if (base.SetProperty<bool>(ref lhs, value, "Lhs"))
                {
                    Validate();
                }
            }
        }

        private double valmain;
        /// <summary>
        /// the value of variable
        /// </summary>
        public double ValMain
        {
            get { return valmain; }
            set
            {
                // Setting the value collapses the range onto it: setting 0.3 makes RangeMin and
                // RangeMax both 0.3. Any range must therefore be set after ValMain.
                if (base.SetProperty<double>(ref valmain, value, "ValMain"))
                {
                    // whenever ValMain is set, RangeMin and RangeMax are set to the value too.
                    RangeMin = value;
                    RangeMax = value;
                    Validate();
                }
            }
        }
        private double rangemin;
        /// <summary>
        /// two ends of down-sampled values
        /// </summary>
        public double RangeMin
        {
            get { return rangemin; }
            set
            {
                if (base.SetProperty<double>(ref rangemin, value, "RangeMin"))
                {
                    Validate();
                }
            }
        }
        private double rangemax;
        public double RangeMax
        {
            get { return rangemax; }
            set
            {
                if (base.SetProperty<double>(ref rangemax, value, "RangeMax"))
                {
                    Validate();
                }
            }
        }
        /// <summary>
        /// Leaves every field at zero or false; FromXElement starts from this and fills in only the
        /// elements it finds.
        /// </summary>
        public LhsVarWrapper()
        {
        }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="interval">x*std</param>
        /// <param name="lhs">LHS indicator</param>
        /// <param name="valmain">central value</param>
        public LhsVarWrapper(int interval, bool lhs, double valmain)
        {
            this.Interval = interval;
            this.Lhs = lhs;
            // ValMain already sets both range ends to valmain, so the next two lines change
            // nothing further.
            this.ValMain = valmain;
            this.RangeMin = valmain;
            this.RangeMax = valmain;
        }
        protected override void ValidateSelf()
        {
        }
        #region Methods
        /// <summary>
        /// Generates an XML element representing this object
        /// </summary>
        /// <returns></returns>
        public XElement ToXElement()
        {
            // create the element
            XElement element = new XElement("LhsVar");

            // add the individual properties to the others
            element.Add(new XElement("Interval", this.Interval));
            element.Add(new XElement("Lhs", this.Lhs));
            element.Add(new XElement("ValMain", this.ValMain));
            element.Add(new XElement("RangeMin", this.RangeMin));
            element.Add(new XElement("RangeMax", this.RangeMax));

            return element;
        }

        /// <summary>
        /// Returns an object populated with the information from an XML element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static LhsVarWrapper FromXElement(XElement element)
        {
            // Any failure, such as a number that cannot be parsed, is shown in a message box and
            // null is returned instead of throwing.
            try
            {
                LhsVarWrapper obj = new LhsVarWrapper();
                
                XElement intervalElement = element.Element("Interval");
                if (intervalElement != null)
                {
                    obj.Interval = Convert.ToInt32(intervalElement.Value);
                }
                XElement lhsElement = element.Element("Lhs");
                if (lhsElement != null)
                {
                    obj.Lhs = Convert.ToBoolean(lhsElement.Value);
                }
                XElement valMainElement = element.Element("ValMain");
                if (valMainElement != null)
                {
                    // Read before RangeMin and RangeMax so the saved range is applied last;
                    // reading it after them would overwrite both ends with ValMain.
                    obj.ValMain = Convert.ToDouble(valMainElement.Value, CultureInfo.InvariantCulture);
                }
                XElement rangeMinElement = element.Element("RangeMin");
                if (rangeMinElement != null)
                {
                    // When RangeMin or RangeMax is absent, that end keeps the ValMain value, or
                    // zero if ValMain is absent as well.
                    obj.RangeMin = Convert.ToDouble(rangeMinElement.Value, CultureInfo.InvariantCulture);

                }
                XElement rangeMaxElement = element.Element("RangeMax");
                if (rangeMaxElement != null)
                {
                    obj.RangeMax = Convert.ToDouble(rangeMaxElement.Value, CultureInfo.InvariantCulture);
                }
                return obj;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }
        #endregion
    }
}
