using System.Linq;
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
            BaseReport report = TestReports.OpenReport(TestReports.ColumnReport("3.0", "RNA", "Single", new[] { "B/A", "C/A", "D/A" }, headers,
                new object[] { "g1", "TP53", 4.0, 2.0, 4.0, 2.0, 4.0, 2.0, 5.0, 5.0, 5.0, 5.0 },
                new object[] { "g2", "EGFR", 4.0, 2.0, 1.0, 0.0, 1.0, 0.0, 5.0, 5.0, 5.0, 5.0 },
                new object[] { "g3", "MYC", 1.0, 0.0, 0.25, -2.0, 0.25, -2.0, 5.0, 5.0, 5.0, 5.0 },
                new object[] { "g4", "GAPDH", 4.0, 2.0, 1.0, 0.0, 0.25, -2.0, 5.0, 5.0, 5.0, 5.0 },
                new object[] { "g5", "ACTB", 1.0, 0.0, 1.0, 0.0, 1.0, 0.0, 5.0, 5.0, 5.0, 5.0 }));

            IVennDiagramModel venn = ExDEGAAddIn.MakeVennDiagramModel(report, new[] { "B/A", "C/A", "D/A" }, new string[0]);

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
            model.Make((IReportGOGraph)report, "B/A");

            Significant apoptosis = model.Significants.Single();
            Assert.Equal(3, apoptosis.count);
            Assert.Equal(new[] { "TP53" }, apoptosis.UpGene);
            Assert.Equal(new[] { "BRCA1" }, apoptosis.DnGene);
        }

        [Fact]
        public void TheGeneGraphReadsAGenesExpressionAndFoldChanges()
        {
            BaseReport report = TestReports.OpenReport(TestReports.Sample("RNASingle_3.0.txt"));

            GeneGraphModel gene = new GeneGraphModel((IReportGeneGraph)report, "g1");

            Assert.Equal(new[] { "A:5.1", "B:6.4", "C:4.2" }, gene.Expression.Select(v => v.Name + ":" + v.Value));
            Assert.Equal(new[] { "B/A:2.5", "C/A:0.4" }, gene.Foldchange.Select(v => v.Name + ":" + v.Value));
        }
    }
}
