using System;
using System.Linq;
using System.Xml.Linq;
using System.Windows;

using HivModellingTool.Utils;

namespace HivModellingTool.Models
{
    /// <summary>
    /// Model representing a risk category, can be selected to be combined with other risk categories to form 
    /// risk groups
    /// </summary>
    public class RiskCategoryModel : ValidationBase
    {
        #region Private Members
        /// <summary>
        /// Stored directly by the constructor, so creating a category raises no change
        /// notification.
        /// </summary>
        private string _name;
        private bool _selected;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates a risk category with the given name and if its selection status (selected) is set or not
        /// </summary>
        /// <param name="name"></param>
        /// <param name="selected"></param>
        public RiskCategoryModel(string name, bool selected)
        {
            _name = name;
            _selected = selected;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a risk category populated with the information from an XML element
        /// </summary>
        /// <param name="rootElement">The XML element to extract information from</param>
        /// <returns>A newly created risk category</returns>
        public static RiskCategoryModel FromXElement(XElement rootElement)
        {
            // Any failure while reading, such as an IsSelected value that is not a boolean word,
            // is shown to the user in a message box and null is returned instead of throwing, so
            // callers must allow for a null category.
            try
            {
                // Defaults used when the matching child element is absent: a category named
                // "Default" that is not selected.
                string name = "Default";
                bool selected = false;

                XElement element = rootElement.Element("Name");
                if (element != null)
                {
                    name = element.Value;
                }

                element = rootElement.Element("IsSelected");
                if (element != null)
                {
                    // Convert.ToBoolean accepts "True" and "False" in any letter case, which
                    // covers the form ToXElement writes.
                    selected = Convert.ToBoolean(element.Value);
                }

                RiskCategoryModel category = new RiskCategoryModel(name, selected);

                return category;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Generates an XML element representing this risk category
        /// </summary>
        /// <returns></returns>
        public XElement ToXElement()
        {
            // create the element
            XElement element = new XElement("RiskCategory");

            // add the individual properties to the others
            element.Add(new XElement("Name", this.Name));
            // XElement writes a bool as "true" or "false", which FromXElement reads back with
            // Convert.ToBoolean.
            element.Add(new XElement("IsSelected", this.Selected));

            return element;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get/set the name
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                this.SetProperty(ref _name, value, "Name");
            }
        }

        /// <summary>
        /// Get/set whether selected or not
        /// </summary>
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                // RiskGroupModel listens for the change notification raised here to re-check that
                // at least one category stays selected.
                this.SetProperty(ref _selected, value, "Selected");
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Checks if this object is valid
        /// </summary>
        protected override void ValidateSelf()
        {

        }

        #endregion
    }
}
