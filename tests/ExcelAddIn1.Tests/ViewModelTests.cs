/*
 * Tests the add-in's panel view models against the report the add-in currently holds. Each test
 * opens a sample or generated report through TestReports, which makes it the add-in's current
 * report. It then builds a view model with no arguments, changes its settings, and reads the
 * result from the sheet's visible rows or the view model's collections. Because the view models
 * take no report, they must be created after the report is opened. Thresholds are set before a
 * comparison is selected, and the results are checked after that selection.
 */
using System.Linq;
using ExcelAddIn1;
using ExcelAddIn1.ViewModel;
using Xunit;

namespace ExcelAddIn1.Tests
{
    /// <summary>
    /// The panels' view models acting on the report the add-in holds.
    /// </summary>
    public class ViewModelTests
    {
        [Fact]
        public void TheDataFilterFiltersTheSelectedComparisonAndHandsItToTheReport()
        {
            // Opening the report makes it the add-in's current report, and the view model created
            // next works on that report.
            BaseReport report = TestReports.OpenReport(TestReports.Sample("RNASingle_3.0.txt"));
            DataFilterViewModel filter = new DataFilterViewModel();

            filter.CompareItems.Single(c => c.Name == "B/A").IsSelected = true;
            // Selecting B/A filters at once, hiding g3 and recording the selection in the report's
            // UserInfo.
            Assert.Equal(new[] { "g1", "g2", "g4", "g5" }, TestReports.VisibleKeys(report));
            Assert.Equal(new[] { "B/A" }, report.UserInfo.FilterSamples);

            ((IReportController)report).Update(FoldType.Up);
            Assert.Equal(new[] { "g1", "g4" }, TestReports.VisibleKeys(report));

            filter.UnSelectAll();
            // Clearing the selection in the view model also clears the report's selected-sample
            // count.
            Assert.Equal(0, report.SelectedSampleCount);
        }

        [Fact]
        public void TheDataFilterUsesAnAffymetrixExtraReportsRhoCutOffsAsTheVennDoes()
        {
            // This Affymetrix Extra table has RHO, p-value and adjusted p-value columns for each
            // comparison, but no fold column.
            string[] headers = { "Probe Set ID", "Gene Symbol", "B/A_RHO", "B/A_PV", "B/A_AdjPV", "C/A_RHO", "C/A_PV", "C/A_AdjPV" };
            BaseReport report = TestReports.OpenReport(TestReports.ColumnReport("3.0", "Array_Affymetrix", "Extra", new[] { "B/A", "C/A" }, headers,
                new object[] { "p1", "TP53", 0.5, 0.001, 0.01, 0.5, 0.001, 0.01 },
                new object[] { "p2", "EGFR", -0.6, 0.001, 0.01, 0.0, 0.001, 0.01 },
                new object[] { "p3", "MYC", 0.1, 0.001, 0.01, 0.1, 0.001, 0.01 }));
            DataFilterViewModel filter = new DataFilterViewModel();

            // With a cut-off of 0.3, p1 (0.5) and p2 (-0.6) pass on B/A_RHO by size, and p3 (0.1)
            // is hidden.
            filter.FoldValue = 0.3f;
            filter.CompareItems.Single(c => c.Name == "B/A").IsSelected = true;
            Assert.Equal(new[] { "p1", "p2" }, TestReports.VisibleKeys(report));

            // The Venn model uses the same cut-off: p1 passes as up in both comparisons (AB), and
            // p2 passes as down only in B/A, where its C/A_RHO is 0.0. That gives two genes in
            // all.
            IVennDiagramModel venn = ExDEGAAddIn.MakeVennDiagramModel(report, new[] { "B/A", "C/A" }, new string[0]);
            Assert.Equal(new[] { "p1" }, venn.GetUpGenes("AB"));
            Assert.Equal(new[] { "p2" }, venn.GetDnGenes("A"));
            Assert.Equal(2, venn.GetAllGenes().Count);
        }

        [Fact]
        public void TheDataFilterLeavesThePValueOutWhenItIsUnticked()
        {
            // g1 has a fold of 2.5 but a p-value of 1.0, so it would fail a p-value cut-off.
            string[] headers = { "ID", "Gene Symbol", "B/A_FC", "B/A_FC_Log2", "B/A_PV", "A_Avg_NRC_Log2", "B_Avg_NRC_Log2" };
            BaseReport report = TestReports.OpenReport(TestReports.ColumnReport("4.0", "RNA", "Repeat", new[] { "B/A" }, headers,
                new object[] { "g1", "TP53", 2.5, 1.32, 1.0, 5.1, 6.4 },
                new object[] { "g2", "EGFR", 1.0, 0.0, 0.01, 7.2, 7.2 }));
            DataFilterViewModel filter = new DataFilterViewModel();

            // With the p-value check off, g1 passes on fold alone, and g2, with a fold of 1.0, is
            // hidden.
            filter.IsPValue = false;
            filter.CompareItems.Single().IsSelected = true;
            Assert.Equal(new[] { "g1" }, TestReports.VisibleKeys(report));
        }

        [Fact]
        public void TheGeneCategoryGraphCountsTheGenesOfA2Point0ReportsGroups()
        {
            TestReports.OpenReport(TestReports.Sample("RNARepeat_1.txt"));
            DataFilterViewModel filter = new DataFilterViewModel();
            // The graph built later reads these thresholds and this selection from the current
            // report.
            filter.pValue = 0.05f;
            filter.CompareItems.Single(c => c.Name == "B/A").IsSelected = true;

            GeneCategoryPlotViewModel.Sales apoptosis = new GeneCategoryPlotViewModel().SalesCollection.Single();

            Assert.Equal(new[] { "TP53" }, apoptosis.UpGenes);
            Assert.Equal(new[] { "BRCA1" }, apoptosis.DownGenes);
            // A percentage of 100/3 means one up gene against a base of three, compared to four
            // decimal places.
            Assert.Equal(100.0 / 3, apoptosis.UpPercent, 4);
        }

        [Fact]
        public void TheGeneCategoryGraphWritesItsThresholdsInTheInvariantCulture()
        {
            TestReports.OpenReport(TestReports.Sample("RNARepeat_1.txt"));
            DataFilterViewModel filter = new DataFilterViewModel();
            filter.pValue = 0.05f;
            filter.CompareItems.Single(c => c.Name == "B/A").IsSelected = true;

            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            GeneCategoryPlotViewModel graph;
            try
            {
                // The graph is built under a culture whose decimal separator is a comma, and it
                // must still pick BRCA1 afterwards. The finally block puts the culture back so
                // later tests are not affected.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                graph = new GeneCategoryPlotViewModel();
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(new[] { "BRCA1" }, graph.SalesCollection.Single().DownGenes);
        }

        [Fact]
        public void TheGeneCategoryGraphCountsNoGenesWhenNoneAreFound()
        {
            TestReports.OpenReport(TestReports.Sample("RNARepeat_1.txt"));
            DataFilterViewModel filter = new DataFilterViewModel();
            // A fold cut-off of 10 lets no gene pass, so both counts must come out as zero.
            filter.FoldValue = 10f;
            filter.CompareItems.Single(c => c.Name == "B/A").IsSelected = true;

            GeneCategoryPlotViewModel.Sales apoptosis = new GeneCategoryPlotViewModel().SalesCollection.Single();

            Assert.Equal(0.0, apoptosis.Up);
            Assert.Equal(0.0, apoptosis.Down);
        }

        [Fact]
        public void TheGeneCategoryGraphKeepsItsAxisWithAnEmptyGeneGroup()
        {
            // Adds an Empty category to both the QuickGos list and the header row, and no data row
            // is given a value under it.
            string text = System.IO.File.ReadAllText(TestReports.Sample("RNARepeat_1.txt"))
                .Replace("@QuickGos=Apoptosis", "@QuickGos=Apoptosis,Empty")
                .Replace("Gene Symbol\tApoptosis", "Gene Symbol\tApoptosis\tEmpty");
            TestReports.OpenReport(TestReports.Write(text));
            DataFilterViewModel filter = new DataFilterViewModel();
            filter.pValue = 0.05f;
            filter.CompareItems.Single(c => c.Name == "B/A").IsSelected = true;

            GeneCategoryPlotViewModel graph = new GeneCategoryPlotViewModel();

            // The axis maximum stays at 34 even with the empty group, and the empty group's
            // percentage is 0.
            Assert.Equal(34f, graph.YMaximum);
            Assert.Equal(0.0, graph.SalesCollection.Single(s => s.Category == "Empty").UpPercent);
        }
    }
}
