/*
 * Checks RiskGroupModel validation and XML output. The model reacts live to changes in its
 * category collection: it stays valid only while at least one category is selected. It also writes
 * its name, flag and categories in collection order.
 */
using System.Collections.ObjectModel;
using System.Linq;
using HivModellingTool.Models;
using Xunit;

namespace HivModellingTool.Tests
{
    public class RiskGroupModelTests
    {
        [Fact]
        public void AtLeastOneRiskCategoryMustStaySelected()
        {
            var categories = new ObservableCollection<RiskCategoryModel> { new RiskCategoryModel("MSM", true), new RiskCategoryModel("IDU", false) };
            var riskGroup = new RiskGroupModel("MSM", false, categories);

            // Clearing the only selected category leaves none selected, so the group becomes
            // invalid.
            categories[0].Selected = false;
            Assert.False(riskGroup.IsValid);
            Assert.Contains("AT_LEAST_ONE_SELECTED", riskGroup.ValidationDetails.Errors.Keys);

            // Validity is recomputed from the live collection, so selecting IDU makes the group
            // valid again without any other call.
            categories[1].Selected = true;
            Assert.True(riskGroup.IsValid);
            Assert.Equal(new[] { "IDU" }, riskGroup.SelectedRiskCategoryNames);
        }

        [Fact]
        public void ToXElementWritesNameFlagAndCategories()
        {
            var categories = new ObservableCollection<RiskCategoryModel> { new RiskCategoryModel("MSM", true), new RiskCategoryModel("IDU", false) };

            var element = new RiskGroupModel("Mixed", true, categories).ToXElement();

            Assert.Equal("Mixed", element.Element("Name").Value);
            // Booleans are written in lower case, and categories keep their collection order with
            // their own selection flags.
            Assert.Equal("true", element.Element("CreatedByDefault").Value);
            var written = element.Element("RiskCategories").Elements("RiskCategory").Select(e => e.Element("Name").Value + "=" + e.Element("IsSelected").Value);
            Assert.Equal(new[] { "MSM=true", "IDU=false" }, written);
        }
    }
}
