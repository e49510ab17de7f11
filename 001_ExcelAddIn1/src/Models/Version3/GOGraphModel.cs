/*
 * Builds one Significant per QuickGO group of a report and exposes them through IGroupGraphModel.
 * For each group it takes the total, up and down gene symbols from the controller.
 */
using System.Collections.Generic;

namespace ExcelAddIn1.Models.Version3
{
    public class GOGraphModel : IGroupGraphModel
    {
        /// <summary>
        /// Keyed by group name, and entries persist across calls. A second Make on the same
        /// instance therefore hits a duplicate key, and Add throws ArgumentException.
        /// </summary>
        Dictionary<string, Significant> significantList = new Dictionary<string, Significant>();

        public GOGraphModel() { }

        public void Make(IReportGOGraph controller, string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN)
        {
            Significant significant = null;
            List<string> genes = null;
            // Walks the controller's QuickGos in order. An empty list leaves the model empty.
            foreach (var go in controller.QuickGos)
            {
                significant = new Significant(go);

                genes = controller.GetTotalWithGeneSymbol(go);
                significant.count = genes.Count;
                significant.AllGene.AddRange(genes);

                genes = controller.GetUpWithGeneSymbol(sample, go, null);
                significant.significantUpCount = genes.Count;
                significant.UpGene.AddRange(genes);

                genes = controller.GetDnWithGeneSymbol(sample, go, null);
                significant.significantDnCount = genes.Count;
                significant.DnGene.AddRange(genes);

                // Make must come after both the up and down counts are set, because it sums them
                // into significantCount.
                significant.Make();
                significantList.Add(go, significant);
            }
        }

        void IGroupGraphModel.Make(IReportGOGraph goReport, string sampleName)
        {
            Make(goReport, sampleName, float.MinValue, float.MinValue, float.NaN);
        }

        IEnumerable<Significant> IGroupGraphModel.Significants
        {
            get
            {
                return significantList.Values;
            }
        }
    }
}
