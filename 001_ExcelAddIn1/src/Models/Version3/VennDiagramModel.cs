/*
 * Fills the base model's region table for a Venn diagram. For each sample, up to four, it asks a
 * version-3 controller for up- and down-regulated genes under the given thresholds and stores them
 * under keys A to D. For two to four samples it then derives combined regions with RegionData's *
 * and - operators and replaces A to D with their results. A report that is not an
 * IReportVennController_3 leaves the model untouched.
 */
using System.Collections;
using System.Collections.Generic;

namespace ExcelAddIn1.Models.Version3
{
    public class VennDiagramModel : BaseVennDiagramModel
    {
        public override void Make(object report, string[] samples, float upfv_log2, float dnfv_log2, float normalizedRC, float pValue = float.NaN)
        {
            if (report is IReportVennController_3)
            {
                IReportVennController_3 controller = report as IReportVennController_3;
                // Sample order fixes the letters: the first sample becomes A, the second B, and so
                // on.
                this.sampleNames = new List<string>(samples);

                int index = 0;
                // Only four letters exist, so a fifth sample would index past this array and throw
                // IndexOutOfRangeException.
                string[] regionKeys = new string[] { "A", "B", "C", "D" };

                RegionData data = null;
                Hashtable options = null;
                List<string> genes = null;

                foreach (var sample in sampleNames)
                {
                    data = new RegionData(sample);
                    // Each call gets a fresh Hashtable. Up uses upfv_log2 and down uses dnfv_log2,
                    // while the read-count and p-value options are the same for both.
                    options = new Hashtable();
                    options.Add("FoldChange(Log2)", upfv_log2);
                    options.Add("ReadCount(Log2)", normalizedRC);
                    options.Add("pValue", pValue);
                    genes = controller.GetUp(sample, BaseVennDiagramModel.GeneGroupList, BaseVennDiagramModel.GeneFilterType, options);
                    data.UpGene.AddRange(genes);

                    options = new Hashtable();
                    options.Add("FoldChange(Log2)", dnfv_log2);
                    options.Add("ReadCount(Log2)", normalizedRC);
                    options.Add("pValue", pValue);
                    genes = controller.GetDn(sample, BaseVennDiagramModel.GeneGroupList, BaseVennDiagramModel.GeneFilterType, options);
                    data.DnGene.AddRange(genes);

                    regionList.Add(regionKeys[index++], data);
                }

                if (sampleNames.Count >= 4)
                {
                    // The locals keep the per-sample RegionData objects. Overwriting A to D at the
                    // end therefore does not change the combined regions built before it.
                    RegionData a = regionList["A"], b = regionList["B"], c = regionList["C"], d = regionList["D"];
                    // Each key lists the samples it combines, and every sample not in the key is
                    // subtracted; for example, ABC is a*b*c - d.
                    regionList.Add("ABCD", a * b * c * d);
                    regionList.Add("ABC", a * b * c - d);
                    regionList.Add("ABD", a * b * d - c);
                    regionList.Add("ACD", a * c * d - b);
                    regionList.Add("BCD", b * c * d - a);
                    regionList.Add("AB", a * b - c - d);
                    regionList.Add("AC", a * c - b - d);
                    regionList.Add("AD", a * d - b - c);
                    regionList.Add("BC", b * c - a - d);
                    regionList.Add("BD", b * d - a - c);
                    regionList.Add("CD", c * d - a - b);
                    regionList["A"] = a - b - c - d;
                    regionList["B"] = b - a - c - d;
                    regionList["C"] = c - a - b - d;
                    regionList["D"] = d - a - b - c;
                }
                else if (sampleNames.Count >= 3)
                {
                    RegionData a = regionList["A"], b = regionList["B"], c = regionList["C"];
                    regionList.Add("ABC", a * b * c);
                    regionList.Add("AB", a * b - c);
                    regionList.Add("AC", a * c - b);
                    regionList.Add("BC", b * c - a);
                    regionList["A"] = a - b - c;
                    regionList["B"] = b - a - c;
                    regionList["C"] = c - a - b;
                }
                else if (sampleNames.Count >= 2)
                {
                    RegionData a = regionList["A"], b = regionList["B"];
                    regionList.Add("AB", a * b);
                    regionList["A"] = a - b;
                    regionList["B"] = b - a;
                }
            }
        }
    }
}
