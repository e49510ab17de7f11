/*
 * Builds Venn, GO and gene-graph models from sample or generated reports and checks their
 * contents. Venn regions are named by letters given to the comparisons in the order passed. In
 * each region, a gene is counted as up, down or contra (up in one comparison, down in another).
 * The GO model counts each group's genes that pass the thresholds, taken either from UserInfo or
 * from the values passed to Make.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using ExcelAddIn1;
using ExcelAddIn1.Models;
using Xunit;

namespace ExcelAddIn1.Tests
{
    /// <summary>
    /// The models beneath the graphs: Venn regions of the chosen comparisons, the GO counts, and
    /// the selected-gene graph's values.
    /// </summary>
    public class GraphTests
    {
        [Fact]
        public void AVennOfTwoComparisonsSplitsTheirGenesIntoRegions()
        {
            BaseReport report = TestReports.OpenReport(TestReports.Sample("RNASingle_3.0.txt"));

            // Letters follow the array's order: A is B/A and B is C/A, so region "AB" holds the
            // genes significant in both.
            IVennDiagramModel venn = ExDEGAAddIn.MakeVennDiagramModel(report, new[] { "B/A", "C/A" }, new string[0]);

            Assert.Equal(new[] { "g5" }, venn.GetDnGenes("A"));
            Assert.Empty(venn.GetAllGenes("B"));
            Assert.Equal(new[] { "g4" }, venn.GetUpGenes("AB"));
            Assert.Equal(new[] { "g1", "g2" }, venn.GetContraGenes("AB").OrderBy(id => id));
        }

        [Fact]
        public void AVennOfThreeComparisonsKeepsEachGeneInOneRegion()
        {
            string[] headers = { "ID", "Gene Symbol", "B/A_FC", "B/A_FC_Log2", "C/A_FC", "C/A_FC_Log2", "D/A_FC", "D/A_FC_Log2", "A_NRC_Log2", "B_NRC_Log2", "C_NRC_Log2", "D_NRC_Log2" };
            // Traced on the fold changes: g1 is 4 in all three comparisons (up, ABC) and g2 is 4
            // in B/A only (up, A). g3 is 0.25 in C/A and D/A (down, BC), and g4 is 4 in B/A and
            // 0.25 in D/A (contra, AC). g5 is 1 everywhere and lands in no region, so
            // GetAllGenes() counts four.
            BaseReport report = TestReports.OpenReport(TestReports.ColumnReport("3.0", "RNA", "Single", new[] { "B/A", "C/A", "D/A" }, headers,
                new object[] { "g1", "TP53", 4.0, 2.0, 4.0, 2.0, 4.0, 2.0, 5.0, 5.0, 5.0, 5.0 },
                new object[] { "g2", "EGFR", 4.0, 2.0, 1.0, 0.0, 1.0, 0.0, 5.0, 5.0, 5.0, 5.0 },
                new object[] { "g3", "MYC", 1.0, 0.0, 0.25, -2.0, 0.25, -2.0, 5.0, 5.0, 5.0, 5.0 },
                new object[] { "g4", "GAPDH", 4.0, 2.0, 1.0, 0.0, 0.25, -2.0, 5.0, 5.0, 5.0, 5.0 },
                new object[] { "g5", "ACTB", 1.0, 0.0, 1.0, 0.0, 1.0, 0.0, 5.0, 5.0, 5.0, 5.0 }));

            IVennDiagramModel venn = ExDEGAAddIn.MakeVennDiagramModel(report, new[] { "B/A", "C/A", "D/A" }, new string[0]);

            // Three comparisons give 2³−1 = 7 non-empty regions.
            Assert.Equal(7, venn.RegionCount);
            Assert.Equal(new[] { "g1" }, venn.GetUpGenes("ABC"));
            Assert.Equal(new[] { "g2" }, venn.GetUpGenes("A"));
            Assert.Equal(new[] { "g3" }, venn.GetDnGenes("BC"));
            Assert.Equal(new[] { "g4" }, venn.GetContraGenes("AC"));
            Assert.Equal(4, venn.GetAllGenes().Count);
        }

        [Fact]
        public void TheGoGraphCountsEachGroupsGenesWithTheUsersThresholds()
        {
            BaseReport report = TestReports.OpenReport(TestReports.Sample("RNARepeat_1.txt"));
            report.UserInfo.FoldValue = 2.0f;
            report.UserInfo.ReadValue = 1.0f;
            report.UserInfo.PValue = 0.05f;

            IGroupGraphModel model = new Models.Version2.GOGraphModel();
            // Make, given only the comparison, takes its thresholds from the UserInfo values set
            // above; the single apoptosis group counts three genes, with TP53 rising and BRCA1
            // falling.
            model.Make((IReportGOGraph)report, "B/A");

            Significant apoptosis = model.Significants.Single();
            Assert.Equal(3, apoptosis.count);
            Assert.Equal(new[] { "TP53" }, apoptosis.UpGene);
            Assert.Equal(new[] { "BRCA1" }, apoptosis.DnGene);
        }

        [Theory]
        [InlineData("Array_Affymetrix", "Repeat", "Probe Set ID", "NData")]
        [InlineData("Array_Agilent", "Repeat_One", "Systematic", "Raw")]
        [InlineData("Array_Agilent", "Repeat_Two", "Systematic", "Raw")]
        public void TheGoGraphOfA2Point0MicroarrayReportUsesTheGivenPValue(string type, string analysis, string key, string data)
        {
            // Builds one JSON data row; the key column and the middle of the expression column's
            // name differ by microarray type, and "O" under Apoptosis puts the gene in the group
            // listed in @GoList.
            string Row(string id, string symbol, string fc, string pv)
            {
                return "{\"" + key + "\":\"" + id + "\",\"Gene Symbol\":\"" + symbol + "\",\"B/A_FC\":" + fc + ",\"B/A_PV\":" + pv
                    + ",\"A_Avg_" + data + "_Log2\":5.1,\"B_Avg_" + data + "_Log2\":6.4,\"Apoptosis\":\"O\"}";
            }
            string table = "[" + Row("p1", "TP53", "2.5", "0.03") + "," + Row("p2", "EGFR", "0.3", "0.04") + "]";
            BaseReport report = TestReports.OpenReport(TestReports.Write(TestReports.Header("2.0", type, analysis)
                + "@SampleList=[\"B/A\"]\n@GoList=[\"Apoptosis\"]\n@DataTable=" + table + "\n"));
            // UserInfo's 0.01 would reject both rows (p-values 0.03 and 0.04); the assertions hold
            // only if Make uses the 0.05 passed to it, and float.MinValue fills the other two
            // thresholds.
            report.UserInfo.PValue = 0.01f;

            Models.Version2.GOGraphModel model = new Models.Version2.GOGraphModel();
            model.Make((IReportGOGraph)report, "B/A", float.MinValue, float.MinValue, 0.05f);

            Significant apoptosis = ((IGroupGraphModel)model).Significants.Single();
            // These genes are listed by the key column's value, p1 and p2, not by symbol.
            Assert.Equal(new[] { "p1" }, apoptosis.UpGene);
            Assert.Equal(new[] { "p2" }, apoptosis.DnGene);
        }

        [Fact]
        public void TheGeneGraphReadsAGenesExpressionAndFoldChanges()
        {
            BaseReport report = TestReports.OpenReport(TestReports.Sample("RNASingle_3.0.txt"));

            GeneGraphModel gene = new GeneGraphModel((IReportGeneGraph)report, "g1");

            Assert.Equal(new[] { "A:5.1", "B:6.4", "C:4.2" }, gene.Expression.Select(v => v.Name + ":" + v.Value));
            Assert.Equal(new[] { "B/A:1.3219", "C/A:-1.3219" }, gene.Foldchange.Select(v => v.Name + ":" + v.Value));
        }

        /// <summary>
        /// The fold-change chart is titled "Fold Change (log2)" for these reports too.
        /// </summary>
        [Theory]
        [InlineData("2.0", "Array_Agilent", "Single_Two", "Systematic")]
        [InlineData("3.0", "Array_Agilent", "Single_One", "Systematic")]
        [InlineData("3.0", "NGS_miRNASeq", "Repeat", "ID")]
        public void TheGeneGraphGetsLog2FoldChangesFromEachReport(string version, string type, string analysis, string key)
        {
            string[] headers = { key, "Gene Symbol", "B/A_FC", "B/A_FC_Log2" };
            // A 2.0 report carries its rows as JSON under @DataTable; a 3.0 report is built as a
            // column sheet.
            string path = version == "2.0"
                ? TestReports.Write(TestReports.Header(version, type, analysis) + "@SampleList=[\"B/A\"]\n@GoList=[]\n@DataTable=[{\""
                    + key + "\":\"g1\",\"Gene Symbol\":\"TP53\",\"B/A_FC\":0.25,\"B/A_FC_Log2\":-2.0}]\n")
                : TestReports.ColumnReport(version, type, analysis, new[] { "B/A" }, headers, new object[] { "g1", "TP53", 0.25, -2.0 });
            IReportGeneGraph report = (IReportGeneGraph)TestReports.OpenReport(path);

            Assert.Equal("Fold Change (log2)", report.AxisYTitle["Chart2"]);
            // The fold change comes back as text: the log2 value -2, not the plain fold of 0.25.
            Assert.Equal("-2", report.GetFoldchange("g1"));
        }

        [Fact]
        public void TheGeneGraphReadsTheSameValuesUnderACommaDecimalCulture()
        {
            BaseReport report = TestReports.OpenReport(TestReports.Sample("RNASingle_3.0.txt"));
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                GeneGraphModel gene = new GeneGraphModel((IReportGeneGraph)report, "g1");

                // The doubles are compared inside the try, while de-DE is still set; text such as
                // 5.1 parsed under that culture, where the period groups thousands, would come out
                // as 51.
                Assert.Equal(new[] { 5.1, 6.4, 4.2 }, gene.Expression.Select(v => v.Value));
                Assert.Equal(new[] { 1.3219, -1.3219 }, gene.Foldchange.Select(v => v.Value));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
