/*
 * Loads data folders through IncidencePopulationDataManager and LondonPopulationDataManager. Each
 * test fills a throwaway folder with CSV files, calls LoadData and inspects the validation
 * results. Required files that are missing or break a rule show up as Errors and make the manager
 * invalid. Optional missing files and year gaps show up only as Messages. Both kinds of key are
 * the rule name joined to the upper-case data name. The risk-group test also checks how selected
 * categories are combined into one count column.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using HivModellingTool.Models;
using HivModellingTool.Utils;
using Xunit;

namespace HivModellingTool.Tests
{
    public class IncidencePopulationDataManagerTests
    {
        [Fact]
        public void ValidFolderGivesItsRiskCategoriesAndYearSpan()
        {
            using (var folder = new TempFolder())
            {
                // WriteYears writes the header "Year,A,B" with counts 10 and 20 for each year.
                // Here HIV spans 1985–2010 and HIVAIDS spans 1990–2012, and there is no AIDS file.
                folder.WriteYears("HIV", 1985, 2010);
                folder.WriteYears("HIVAIDS", 1990, 2012);

                var manager = IncidencePopulationDataManager.LoadData(folder.Path);

                Assert.True(manager.IsValid);
                Assert.Equal(new[] { "A", "B" }, manager.RiskCategories);
                Assert.Equal(Tuple.Create((ushort)1985, (ushort)2010), manager.MinMaxYears["HIV"]);
                // DataNames lists only the files that were loaded, and AIDS is absent.
                Assert.Equal(new[] { "HIV", "HIVAIDS" }, manager.DataNames);
                // Optional files that are missing are only reported as messages.
                Assert.Contains("FILE_NOT_FOUND_AIDS", manager.ValidationDetails.Messages.Keys);
            }
        }

        [Fact]
        public void FilesThatBreakTheRulesAreRejected()
        {
            using (var folder = new TempFolder())
            {
                // Each file breaks one rule. HIV has the year 1900, outside the allowed range.
                // HIVAIDS uses categories A,C where HIV has A,B. AIDS has a negative count. Dead
                // has a row with fewer items than its header.
                folder.Write("HIV.csv", "Year,A,B", "1900,1,2");
                folder.Write("HIVAIDS.csv", "Year,A,C", "1990,1,2");
                folder.Write("AIDS.csv", "Year,A,B", "1990,-1,2");
                folder.Write("Dead.csv", "Year,A,B", "1990,1");

                var errors = IncidencePopulationDataManager.LoadData(folder.Path).ValidationDetails.Errors;

                Assert.Contains("YEARS_OUTSIDE_RANGE_HIV", errors.Keys);
                Assert.Contains("DIFFERENT_RISK_CATEGORIES_HIVAIDS", errors.Keys);
                Assert.Contains("NEGATIVE_COUNT_AIDS", errors.Keys);
                Assert.Contains("FILE_FORMAT_DEAD", errors.Keys);
            }
        }

        [Fact]
        public void YearsOutOfOrderAreAnErrorAndAidsEndsIn1995()
        {
            using (var folder = new TempFolder())
            {
                // HIV repeats 1990, so years must strictly increase. The AIDS file jumps from 1990
                // to 2000.
                folder.Write("HIV.csv", "Year,A", "1990,1", "1990,2");
                folder.Write("HIVAIDS.csv", "Year,A", "1990,1", "1991,2");
                folder.Write("AIDS.csv", "Year,A", "1990,1", "2000,2");

                var manager = IncidencePopulationDataManager.LoadData(folder.Path);

                Assert.Contains("YEARS_NOT_IN_ORDER_HIV", manager.ValidationDetails.Errors.Keys);
                // Even though the AIDS file reaches 2000, its year span is expected to stop at
                // 1995. The gap after 1990 is reported only as a message.
                Assert.Equal(Tuple.Create((ushort)1990, (ushort)1995), manager.MinMaxYears["AIDS"]);
                Assert.Contains("MISSING_YEARS_AIDS", manager.ValidationDetails.Messages.Keys);
            }
        }

        [Fact]
        public void RiskGroupDataSumsTheSelectedCategories()
        {
            using (var folder = new TempFolder())
            {
                folder.WriteYears("HIV", 1985, 1986);
                folder.WriteYears("HIVAIDS", 1985, 1986);
                var manager = IncidencePopulationDataManager.LoadData(folder.Path);
                // Both sub-models use the same group. The first selects categories A and B, and
                // the second selects only B.
                var both = new HivSubModel(RiskGroup(true, true), null, false, 1985);
                var onlyB = new HivSubModel(RiskGroup(false, true), null, false, 1985);

                var table = manager.GetDataTableForRiskGroup("HIV", both);

                Assert.Equal(new[] { "Year", "COUNT" }, table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
                // With A and B selected, the category columns are summed into one COUNT column.
                // Row 1 is 1986, so 10 + 20 = 30.
                Assert.Equal(30.0, table.Rows[1]["COUNT"]);
                // With only B selected, the column keeps its own name instead of becoming COUNT.
                Assert.Equal(new[] { "Year", "B" }, manager.GetDataTableForRiskGroup("HIV", onlyB).Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            }
        }

        /// <summary>
        /// Builds a group whose categories A and B match the headers that WriteYears writes.
        /// </summary>
        private static RiskGroupModel RiskGroup(bool selectA, bool selectB)
        {
            var categories = new ObservableCollection<RiskCategoryModel> { new RiskCategoryModel("A", selectA), new RiskCategoryModel("B", selectB) };
            return new RiskGroupModel("Group", false, categories);
        }
    }

    public class LondonPopulationDataManagerTests
    {
        [Fact]
        public void ValidFolderGivesItsRiskCategoriesAndYearSpan()
        {
            using (var folder = new TempFolder())
            {
                // Writes bands 1 to 9 under the type-1 prefix that the AIDS data type reads. Band
                // 0 is left out.
                for (int band = 1; band <= 9; band++)
                {
                    folder.WriteYears("HIV_CD4_LM_1_" + band, 1996, 2010);
                }

                var manager = LondonPopulationDataManager.LoadData(folder.Path, LondonPopulationDataManager.DataType.AIDS);

                Assert.True(manager.IsValid);
                Assert.Equal(new[] { "A", "B" }, manager.RiskCategories);
                Assert.Equal(Tuple.Create((ushort)1996, (ushort)2010), manager.MinMaxYears["HIV_CD4_LM_1_5"]);
                // The optional band 0 file is only reported as missing.
                Assert.Contains("FILE_NOT_FOUND_HIV_CD4_LM_1_0", manager.ValidationDetails.Messages.Keys);
            }
        }

        [Fact]
        public void MissingOrEmptyRequiredBandIsAnError()
        {
            using (var folder = new TempFolder())
            {
                // Bands 1 to 8 are written and band 9 is missing.
                for (int band = 1; band <= 8; band++)
                {
                    folder.WriteYears("HIV_CD4_LM_2_" + band, 1996, 2010);
                }
                // Band 8 is rewritten with only its header, so it has no rows.
                folder.Write("HIV_CD4_LM_2_8.csv", "Year,A,B");

                var manager = LondonPopulationDataManager.LoadData(folder.Path, LondonPopulationDataManager.DataType.HIV_RELATED_SYMPTOMS);

                Assert.False(manager.IsValid);
                // Bands 1 to 9 are required here, unlike band 0. A missing band and an empty band
                // are both errors.
                Assert.Contains("FILE_NOT_FOUND_HIV_CD4_LM_2_9", manager.ValidationDetails.Errors.Keys);
                Assert.Contains("FILE_EMPTY_HIV_CD4_LM_2_8", manager.ValidationDetails.Errors.Keys);
            }
        }
    }
}
