using System;
using System.Collections.Generic;
using System.Linq;

using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Windows;

using HivModellingTool.Utils;

namespace HivModellingTool.Models
{
    /// <summary>
    /// Stores a risk group, formed by combining the selected risk categories
    /// </summary>
    public class RiskGroupModel : ValidationBase
    {
        #region Private members

        // the name, default creation flag and risk categories of the group
        private string _name;
        private bool _createdByDefault;
        private ObservableCollection<RiskCategoryModel> _riskCategories;

        #endregion

        #region Construction

        /// <summary>
        /// Create a new model object with the given name and values
        /// </summary>
        /// <param name="name"></param>
        /// <param name="createdByDefault"></param>
        /// <param name="riskCategories"></param>
        public RiskGroupModel(string name, bool createdByDefault, ObservableCollection<RiskCategoryModel> riskCategories)
        {
            // Set through the properties rather than the fields, so each assignment raises its
            // change notification.
            this.Name = name;
            this.CreatedByDefault = createdByDefault;
            this.RiskCategories = riskCategories;

            // Subscribing to each category means ticking or unticking one re-runs validation of
            // the whole group. Only the categories in the collection at construction are
            // subscribed here; later additions to it, or a collection assigned through
            // RiskCategories, get no handler from this class.
            foreach(RiskCategoryModel riskCategory in riskCategories)
            {
                riskCategory.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(riskCategory_PropertyChanged);
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Handles a change to one of the properties of the risk categories
        /// (thereby revalidating this as well)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void riskCategory_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Runs for any property change of a category, including a rename, not only a change of
            // Selected.
            Validate();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get/set the model's name
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value, "Name");
            }
        }

        /// <summary>
        /// Get/set whether the model should be created by default
        /// </summary>
        public bool CreatedByDefault
        {
            get
            {
                return _createdByDefault;
            }
            set
            {
                SetProperty(ref _createdByDefault, value, "CreatedByDefault");
            }
        }

        /// <summary>
        /// Get/set the risk categories
        /// </summary>
        public ObservableCollection<RiskCategoryModel> RiskCategories
        {
            get
            {
                return _riskCategories;
            }
            set
            {
                SetProperty(ref _riskCategories, value, "RiskCategories");
            }
        }

        /// <summary>
        /// Returns the set of names of the risk categories that have been selected (checked)
        /// </summary>
        public List<string> SelectedRiskCategoryNames
        {
            get
            {
                List<string> result = new List<string>();
                // Names come out in collection order, and the list is empty when nothing is
                // selected.
                foreach(RiskCategoryModel category in _riskCategories)
                {
                    if (category.Selected)
                    {
                        result.Add(category.Name);
                    }
                }
                return result;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a risk group populated with the information from an XML element
        /// </summary>
        /// <param name="rootElement">The XML element to extract information from</param>
        /// <returns>A newly created risk group</returns>
        public static RiskGroupModel FromXElement(XElement rootElement, HivModel parent)
        {
            try
            {
                // Defaults used when the matching child element is absent: a group named
                // "Combination" that is not created by default.
                string name = "Combination";
                bool createdByDefault = false;
                ObservableCollection<RiskCategoryModel> riskCategories = new ObservableCollection<RiskCategoryModel>();

                XElement element = rootElement.Element("Name");
                if (element != null)
                {
                    name = element.Value;
                }

                element = rootElement.Element("CreatedByDefault");
                if (element != null)
                {
                    createdByDefault = Convert.ToBoolean(element.Value);
                }

                // The RiskCategories element is expected to be present; when it is missing, the
                // resulting exception is caught below, shown in a message box, and null is
                // returned.
                element = rootElement.Element("RiskCategories");
                IEnumerable<XElement> riskCategoryElements = element.Elements("RiskCategory");
                foreach (XElement riskCategoryElement in riskCategoryElements)
                {
                    riskCategories.Add(RiskCategoryModel.FromXElement(riskCategoryElement));
                }

                RiskGroupModel categories = new RiskGroupModel(name, createdByDefault, riskCategories);
                return categories;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Generates an XML element representing this risk group
        /// </summary>
        /// <returns></returns>
        public XElement ToXElement()
        {
            // create the element
            XElement element = new XElement("RiskGroup");

            // add the individual properties to the others
            XElement nameElement = new XElement("Name", _name);
            // FromXElement looks children up by name, so the order of the three children does not
            // matter when reading back.
            XElement createdByDefaultElement = new XElement("CreatedByDefault", 
                                                            _createdByDefault);
            XElement riskCategoriesElement = new XElement("RiskCategories");

            foreach(RiskCategoryModel riskCategory in _riskCategories)
            {
                riskCategoriesElement.Add(riskCategory.ToXElement());
            }

            element.Add(nameElement);
            element.Add(createdByDefaultElement);
            element.Add(riskCategoriesElement);

            return element;
        }

        #endregion

        #region Validation

        /// <summary>
        /// Checks if this object is valid
        /// </summary>
        protected override void ValidateSelf()
        {
            // Set to true as soon as one selected category is found; the loop stops at the first
            // one.
            bool extraValidationErrors = false;
            foreach(RiskCategoryModel category in _riskCategories)
            {
                if (category.Selected)
                {
                    extraValidationErrors = true;
                    break;
                }
            }

            // An empty collection also reaches here and gets the error, since it has no selected
            // category.
            if (!extraValidationErrors)
            {
                ValidationDetails.AddError("AT_LEAST_ONE_SELECTED",
                                           "There must be at least one category selected");
            }
        }

        #endregion
    }
}
