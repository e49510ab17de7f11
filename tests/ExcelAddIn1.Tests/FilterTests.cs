/*
 * Opens sample or generated reports, filters them, and checks which row keys stay visible on the
 * report sheet through TestReports.VisibleKeys. Significance filters are built as text expressions
 * by GetSignificantExpression and passed to Filter. The controller path instead takes its
 * thresholds from UserInfo and the selected comparison. Gene groups are added from a QuickGo
 * export, selected, filtered on with an empty expression, and then deleted.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ExcelAddIn1;
using Xunit;

namespace ExcelAddIn1.Tests
{
    /// <summary>
    /// The data filter: significance expressions, the selected comparison with the user's
    /// thresholds, and gene groups, shown on the report sheet through its filter.
    /// </summary>
    public class FilterTests
    {
        [Fact]
        public void ASignificanceFilterShowsOnlyTheSignificantGenes()
        {
            BaseReport report = TestReports.OpenReport(TestReports.Sample("RNASingle_3.0.txt"));

            report.Filter(report.GetSignificantExpression("B/A", 2.0f, 0.5f, 1.0f, 1.0f, FoldType.Both));

            // FindIDS holds the same four keys as the sheet, so the filter records its matches in
            // UserInfo as well as on the sheet.
            Assert.Equal(new[] { "g1", "g2", "g4", "g5" }, TestReports.VisibleKeys(report));
            Assert.Equal(new[] { "g1", "g2", "g4", "g5" }, report.UserInfo.FindIDS.OrderBy(id => id));
        }

        [Fact]
        public void ASignificanceFilterReadsFractionalThresholdsUnderACommaDecimalCulture()
        {
            string[] headers = { "ID", "Gene Symbol", "B/A_FC", "B/A_FC_Log2", "A_Flags", "B_Flags", "A_NData_Log2", "B_NData_Log2" };
            BaseReport report = TestReports.OpenReport(TestReports.ColumnReport("3.0", "Array_Antibody", "Single", new[] { "B/A" }, headers,
                new object[] { "p1", "TP53", 2.5, 1.32, 0, 0, 5.1, 6.4 },
                new object[] { "p2", "EGFR", 1.2, 0.26, 0, 0, 7.2, 5.5 },
                new object[] { "p3", "MYC", 0.4, -1.32, 0, 0, 0.2, 0.3 },
                new object[] { "p4", "ACTB", 0.4, -1.32, 0, 0, 3.0, 2.5 }));
            // The thread's culture is saved and restored in finally, so later tests on this thread
            // don't run under de-DE; the assertion runs after the restore.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // Filter takes its expression as text, so these thresholds must survive a culture
                // that writes 0.6667 as 0,6667. Traced on the rows: p1 (fold 2.5, at least 1.5)
                // and p4 (0.4, at most 0.6667) stay visible, and p2 (1.2) lies between the two. p3
                // has p4's fold change, and its expression values 0.2 and 0.3 are below 0.5.
                report.Filter(report.GetSignificantExpression("B/A", 1.5f, 0.6667f, 0.5f, float.NaN, FoldType.Both));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(new[] { "p1", "p4" }, TestReports.VisibleKeys(report));
        }

        [Fact]
        public void UpdateFiltersTheSelectedComparisonWithTheUsersThresholds()
        {
            BaseReport report = TestReports.OpenReport(TestReports.Sample("RNASingle_3.0.txt"));
            IReportController controller = (IReportController)report;

            report.UserInfo.FoldValue = 3.0f;
            controller.SelectSample("C/A");
            // With the fold value set to 3 and only C/A selected, Up leaves g2 as the only visible
            // key; once the selection is removed, six keys show again.
            controller.Update(FoldType.Up);
            Assert.Equal(new[] { "g2" }, TestReports.VisibleKeys(report));

            controller.RemoveSelectAllSample();
            controller.Update(FoldType.Both);
            Assert.Equal(6, TestReports.VisibleKeys(report).Count);
        }

        [Fact]
        public void AQuickGoGroupIsAddedFilteredOnAndDeleted()
        {
            BaseReport report = TestReports.OpenReport(TestReports.Sample("RNARepeat_1.txt"));
            string export = TestReports.Write("!gpa-version: 1.1\nUniProtKB\tP04637\tTP53\tGO:0006281\nUniProtKB\tP01106\tMYC\tGO:0006281\nUniProtKB\tP04637\tTP53\tGO:0000077\n");

            Assert.True(report.AddGeneGroupWithQuickGo("DNA repair", export));
            // Adding a name that is already present returns false, so group names stay unique.
            Assert.False(report.AddGeneGroupWithQuickGo("DNA repair", export));
            report.AddSelectGeneGroup("DNA repair");
            report.Filter("");
            // TP53 appears twice in the export but shows once, in the order of its first
            // appearance.
            Assert.Equal(new[] { "TP53", "MYC" }, TestReports.VisibleKeys(report));

            report.RemoveAllSelectGeneGroup();
            report.DelGeneGroupWithQuickGo("DNA repair");
            Assert.DoesNotContain("DNA repair", report.QuickGos);
            Assert.False(report.GetDataTable().Columns.Contains("DNA repair"));
        }

        [Fact]
        public void APathwaysGeneListGivesEveryGene()
        {
            Assert.Equal(new[] { "TP53", "MYC", "BRCA1" }, QuickGoManager.PCR_GetSymbolFromQuickGoFile("TP53, MYC, BRCA1"));
        }
    }
}
