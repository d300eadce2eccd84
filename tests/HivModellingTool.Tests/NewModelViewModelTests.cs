/*
 * Drives the new-model wizard by setting its input and output paths and then moving Step to 1.
 * That step change loads the input folder, enables or disables each method depending on which
 * files are present, and checks the output path. The test checks this on the flags, error lists
 * and page the view model exposes.
 */
using System.IO;
using HivModellingTool.ViewModels;
using Xunit;

namespace HivModellingTool.Tests
{
    public class NewModelViewModelTests
    {
        [Fact]
        public void LondonOnlyFolderEnablesLondonAndDisablesIncidence()
        {
            using (var folder = new TempFolder())
            {
                // Only the type-1 London bands 0 to 9 are written. There are no incidence files
                // and no type-2 bands.
                for (int band = 0; band <= 9; band++)
                {
                    folder.WriteYears("HIV_CD4_LM_1_" + band, 1996, 2010);
                }
                var wizard = new NewModelViewModel { InputDataPath = folder.Path, OutputResultsPath = Path.Combine(folder.Path, "results") };

                // Moving to step 1 triggers loading and validation. The page only advances when
                // the input is valid.
                wizard.Step = 1;

                Assert.False(wizard.IsIncidenceMethodEnabled);
                Assert.True(wizard.IsLondonType1MethodEnabled);
                Assert.False(wizard.IsLondonType2MethodEnabled);
                Assert.True(wizard.IsOutputResultsPathValid);
                // A valid absolute output path that does not exist yet is created.
                Assert.True(Directory.Exists(Path.Combine(folder.Path, "results")));
                Assert.Equal(new[] { "A", "B" }, wizard.RiskCategories);
                // Item2 and Item3 of the "All" entry hold the first and last year, 1996 and 2010.
                Assert.Equal(1996, wizard.LondonFinalMinMaxYears["All"].Item2);
                Assert.Equal(2010, wizard.LondonFinalMinMaxYears["All"].Item3);
                Assert.True(wizard.IsInputDataValid);
                Assert.Equal("/Controls/NewModelWizardStep2.xaml", wizard.CurrentPage);
            }
        }

        [Fact]
        public void MissingIncidenceFilesAndRelativeOutputPathAreRefused()
        {
            using (var folder = new TempFolder())
            {
                folder.WriteYears("HIV", 1985, 2010);
                // Only HIV.csv exists, so the required HIVAIDS file is missing. "results" is a
                // relative path and is expected to be refused.
                var wizard = new NewModelViewModel { InputDataPath = folder.Path, OutputResultsPath = "results" };

                wizard.Step = 1;

                Assert.False(wizard.IsIncidenceMethodEnabled);
                Assert.Contains("FILE_NOT_FOUND_HIVAIDS", wizard.ErrorsIncidence.Keys);
                Assert.False(wizard.IncidenceCleanData);
                Assert.False(wizard.IsOutputResultsPathValid);
                Assert.False(wizard.IsInputDataValid);
            }
        }
    }
}
