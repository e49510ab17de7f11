using System;
using System.Collections.Generic;

namespace ExcelAddIn1
{
    /// <summary>
    /// The graph windows the add-in opens for the current report: the Venn diagram (Graph menu)
    /// and the selected-gene graph.
    /// </summary>
    public partial class ExDEGAAddIn
    {
        public void OpenVennDiagram()
        {
            Dialogs.VennDiagramTool tool = new Dialogs.VennDiagramTool();
            tool.Show();
        }

        /// <summary>
        /// The Venn model of the report's version, chosen by the Venn interface the report
        /// implements, made for the given comparisons and gene groups with the report's
        /// thresholds. The models compare the fold change as log2 (a fold of 2 gives 1 up and
        /// -1 down); the read count and p-value go as they are.
        /// </summary>
        public static IVennDiagramModel MakeVennDiagramModel(BaseReport report, string[] samples, string[] geneGroups)
        {
            BaseVennDiagramModel model;
            if (report is IReportVennController_3)
                model = new Models.Version3.VennDiagramModel();
            else if (report is IReportVennController_2)
                model = new Models.Version2.VennDiagramModel();
            else
                model = new Models.Version1.VennDiagramModel();

            model.SetGeneGroup(geneGroups, report.GeneGroupFilterType);
            // The Affymetrix Extra report's cut-offs are RHO values, compared as they are; fold
            // changes go as log2.
            bool rho = report is Reports.Version3.MA_AffymetrixExtra;
            model.Make(report, samples, rho ? report.UPFoldchange : (float)Math.Log(report.UPFoldchange, 2), rho ? report.DNFoldchange : (float)Math.Log(report.DNFoldchange, 2), report.NormalizedRC, report.pValue);
            return model;
        }

        /// <summary>
        /// One window with the expression and fold-change graphs of each ID. The caller has
        /// checked that the report is an IReportGeneGraph and that the IDs are its keys.
        /// </summary>
        public void OpenGeneGraph(List<string> ids)
        {
            IReportGeneGraph report = CurrentReport as IReportGeneGraph;
            List<Models.GeneGraphModel> genes = new List<Models.GeneGraphModel>();
            foreach (string id in ids)
            {
                genes.Add(new Models.GeneGraphModel(report, id));
            }

            Dialogs.GeneGraphTool tool = new Dialogs.GeneGraphTool(report.AxisYTitle, genes);
            tool.Show();
        }
    }
}
