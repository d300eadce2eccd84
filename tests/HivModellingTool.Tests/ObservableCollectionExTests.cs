/*
 * Checks that ObservableCollectionEx raises a Reset only for items it still holds. Items removed
 * by Clear or replaced by index must no longer trigger notifications when their Selected flag
 * changes.
 */
using System.Collections.Specialized;
using HivModellingTool.Models;
using Xunit;

namespace HivModellingTool.Tests
{
    public class ObservableCollectionExTests
    {
        [Fact]
        public void OnlyItemsStillHeldRaiseReset()
        {
            var cleared = new RiskCategoryModel("MSM", true);
            var replaced = new RiskCategoryModel("IDU", true);
            var replacement = new RiskCategoryModel("HET", true);
            var collection = new ObservableCollectionEx<RiskCategoryModel> { cleared };
            collection.Clear();
            collection.Add(replaced);
            collection[0] = replacement;
            int resets = 0;
            // The handler is attached after the setup, so changes made during setup are not
            // counted.
            collection.CollectionChanged += (sender, e) => { if (e.Action == NotifyCollectionChangedAction.Reset) resets++; };

            cleared.Selected = false;
            replaced.Selected = false;
            Assert.Equal(0, resets);

            replacement.Selected = false;
            Assert.NotEqual(0, resets);
        }
    }
}
