/*
 * Turns up to four samples into Venn diagram regions of the genes chosen by the up and down
 * expressions, optionally narrowed to a gene group selection. For each sample it builds two
 * DataTable filters, prefixing each with the controller's gene group expression when GeneGroupList
 * is not empty. It collects the matching primary keys into a RegionData and stores it under A to D
 * in sample order. The combined regions are then derived with the RegionData * and - operators.
 * Reports that do not implement IReportVennController_2 are left untouched.
 */
using ExcelAddIn1.Models.Version2;
using ExcelAddIn1.Models.Version1;
using ExcelAddIn1.Models;

namespace ExcelAddIn1.Models.Version2
{
    public class VennDiagramModel : BaseVennDiagramModel
    {
        public override void Make(object report, string[] samples, float upfv_log2, float dnfv_log2, float normalizedRC, float pValue = System.Single.NaN)
        {
            if (report is IReportVennController_2)
            {
                IReportVennController_2 controller = report as IReportVennController_2;
                sampleNames = new System.Collections.Generic.List<string>(samples);
                System.Data.DataTable dataTable = controller.GetDataTable();
                int idx = 0;
                // There is one key per sample in order, so more than four samples overrun this
                // array. The keys must also be absent from regionList, because Add throws on a
                // duplicate.
                string[] regionKeys = { "A", "B", "C", "D" };
                string geneKey = System.String.Empty;
                System.Data.DataRow[] rows;
                RegionData containerData = null;
                foreach (var sampleName in sampleNames)
                {
                    containerData = new RegionData(sampleName);
                    System.String filter = System.String.Empty;

                    // With a gene group selection, the group expression and the up expression are
                    // joined by AND, so a row must satisfy both. Without a selection the up
                    // expression stands alone.
                    if (System.Linq.Enumerable.Count(GeneGroupList) > 0)
                    {
                        filter += controller.GetGOFilterExpression(GeneGroupList, GeneFilterType);
                        filter += "AND";
                    }
                    filter += controller.GetUpExpression(sampleName, upfv_log2, normalizedRC, pValue);
                    rows = dataTable.Select(filter);
                    for (int i = 0; i < rows.Length; i++)
                    {
                        geneKey = rows[i][controller.PrimaryKey] as System.String;
                        containerData.UpGene.Add(geneKey);
                    }

                    // The filter is reset so the down query does not inherit the up expression.
                    filter = System.String.Empty;
                    if (System.Linq.Enumerable.Count(GeneGroupList) > 0)
                    {
                        filter += controller.GetGOFilterExpression(GeneGroupList, GeneFilterType);
                        filter += "AND";
                    }
                    filter += controller.GetDnExpression(sampleName, dnfv_log2, normalizedRC, pValue);
                    rows = dataTable.Select(filter);
                    for (int j = 0; j < rows.Length; j++)
                    {
                        geneKey = rows[j][controller.PrimaryKey] as System.String;
                        containerData.DnGene.Add(geneKey);
                    }
                    regionList.Add(regionKeys[idx++], containerData);
                }
                // Four samples produce fifteen regions. Each one multiplies the letters it names
                // and subtracts every letter it omits; for example, "ABD" is A*B*D with C removed.
                if (sampleNames.Count >= 4)
                {
                    RegionData rd_A = regionList["A"];
                    RegionData rd_B = regionList["B"];
                    RegionData rd_C = regionList["C"];
                    RegionData rd_D = regionList["D"];

                    regionList.Add("ABCD", rd_A * rd_B * rd_C * rd_D);
                    regionList.Add("ABC", (rd_A * rd_B * rd_C) - rd_D);
                    regionList.Add("ABD", (rd_A * rd_B * rd_D) - rd_C);
                    regionList.Add("ACD", (rd_A * rd_C * rd_D) - rd_B);
                    regionList.Add("BCD", (rd_B * rd_C * rd_D) - rd_A);
                    regionList.Add("AB", (rd_A * rd_B) - rd_C - rd_D);
                    regionList.Add("AC", (rd_A * rd_C) - rd_B - rd_D);
                    regionList.Add("AD", (rd_A * rd_D) - rd_B - rd_C);
                    regionList.Add("BC", (rd_B * rd_C) - rd_A - rd_D);
                    regionList.Add("BD", (rd_B * rd_D) - rd_A - rd_C);
                    regionList.Add("CD", (rd_C * rd_D) - rd_A - rd_B);
                    // The singles are replaced last. The rd_ locals keep the unreduced data, so
                    // every combination above was built from the full sample sets.
                    regionList["A"] = rd_A - rd_B - rd_C - rd_D;
                    regionList["B"] = rd_B - rd_A - rd_C - rd_D;
                    regionList["C"] = rd_C - rd_A - rd_B - rd_D;
                    regionList["D"] = rd_D - rd_A - rd_B - rd_C;
                }
                else if (sampleNames.Count >= 3)
                {
                    RegionData rd_A = regionList["A"];
                    RegionData rd_B = regionList["B"];
                    RegionData rd_C = regionList["C"];

                    // Three samples give ABC, AB, AC and BC plus the three singles.
                    regionList.Add("ABC", rd_A * rd_B * rd_C);
                    regionList.Add("AB", (rd_A * rd_B) - rd_C);
                    regionList.Add("AC", (rd_A * rd_C) - rd_B);
                    regionList.Add("BC", (rd_B * rd_C) - rd_A);
                    regionList["A"] = rd_A - rd_B - rd_C;
                    regionList["B"] = rd_B - rd_A - rd_C;
                    regionList["C"] = rd_C - rd_A - rd_B;
                }
                else if (sampleNames.Count >= 2)
                {
                    RegionData rd_A = regionList["A"];
                    RegionData rd_B = regionList["B"];

                    // Two samples give AB plus the two singles. One sample leaves only A, as
                    // collected.
                    regionList.Add("AB", rd_A * rd_B);
                    regionList["A"] = rd_A - rd_B;
                    regionList["B"] = rd_B - rd_A;
                }
            }
        }
    }
}
