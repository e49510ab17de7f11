/*
 * Picks features out of one report table by building DataTable filter strings. Each filter covers
 * fold change, a minimum log2 average of normalized data for the control or the experimental
 * sample, and, when the threshold is not NaN, an upper bound on the comparison's p-value; matching
 * primary-key values are returned. Every filter also drops rows whose linear fold change is
 * exactly zero. GO lists use the report's current thresholds, Venn lists read theirs from an
 * options Hashtable, and both intersect the result with a gene-group list. Gene-graph members find
 * one row by ID and serialise per-sample averages and log2 fold changes into comma-separated
 * strings.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Data;


namespace ExcelAddIn1.Reports.Version3
{
    public class miRNARepeat : Report, IReportInfo, IReportController, IReportGOGraph, IReportGeneGraph, IReportVennController_3, IReportVennController {
        /// <summary>
        /// PrimaryKey names the column whose string values the list methods return and the
        /// gene-graph lookups match against a key.
        /// </summary>
        public miRNARepeat(ReportInfo ri) : base(ri)
        {
            // Primary key
            PrimaryKey = "ID";
        }

        string IReportInfo.FC_Title_Values
        {
            get { return "Fold change"; }
        }

        string IReportInfo.B_Controller_Title
        {
            get { return "Average of Normalized Data (log2)"; }
        }

        string IReportInfo.C_Controller_Title => "p-value";

        string[] IReportInfo.FC_Values
        {
            get { return new string[] { "1.3", "1.5", "2", "3", "4" }; }
        }

        /// <summary>
        /// Index 2 into FC_Values selects "2".
        /// </summary>
        int IReportInfo.Default_FC_Index
        {
            get { return 2; }
        }

        string[] IReportInfo.NRC_Values
        {
            get { return new string[] { "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10" }; }
        }

        /// <summary>
        /// Index 5 into NRC_Values selects "1".
        /// </summary>
        int IReportInfo.Default_NRC_Index
        {
            get { return 5; }
        }

        string[] IReportInfo.PV_Values
        {
            get { return new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" }; }
        }

        /// <summary>
        /// Index 4 into PV_Values selects "0.05"; the "-" entry sits at index 0.
        /// </summary>
        int IReportInfo.Default_PV_Index
        {
            get { return 4; }
        }

        string IReportInfo.GeneGraphTitle
        {
            get { return "Selected Gene Plot (ID input)"; }
        }

        /// <summary>
        /// Significance
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType = FoldType.Both)
        {
            // The filter tests the _Avg_Data_Log2 columns, and adds a p-value clause and a zero
            // fold-change exclusion. Example: sample "S1", dnfold 0.5, normalizedRC 1, pValue 0.05
            // and FoldType.Dn give "(([S1_FC] < 0.5) AND ([c_Avg_Data_Log2] > 1 OR
            // [e_Avg_Data_Log2] > 1) AND [S1_PV] < 0.05) AND [S1_FC] <> 0", where c and e are S1's
            // control and experimental names.
            string result = string.Empty;
            string control = GetControlName(sample);
            string experimental = GetExternalName(sample);

            // Both keeps rows beyond either threshold; Up and Dn keep one side.
            if (foldType == FoldType.Both)
            {
                result += "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + "OR[" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Up)
            {
                result += "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Dn)
            {
                result += "([" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }

            // Passing on either sample's average is enough, because the two tests are ORed.
            result += " AND (";
            result += "[" + control + "_Avg_Data_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            result += " OR ";
            result += "[" + experimental + "_Avg_Data_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            result += ")";

            // A NaN pValue leaves out the p-value test. Otherwise _PV must be strictly below it,
            // so a row exactly at 0.05 fails a 0.05 threshold.
            if (!float.IsNaN(pValue))
            {
                result += " AND [" + sample + "_PV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }

            // The zero fold-change test sits outside the parentheses, so it holds whichever fold
            // clause was built.
            return "(" + result + ") AND [" + sample + "_FC] <> 0";
        }

        #region IReportGOGraph

        /// <summary>
        /// This report does not support the three expression builders, and every call to them
        /// throws. The WithGeneSymbol lists below supply the GO graph.
        /// </summary>
        string IReportGOGraph.GetTotalExpression(string go = "")
        {
            throw new NotSupportedException();
        }

        string IReportGOGraph.GetUpExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go = "")
        {
            throw new NotSupportedException();
        }

        string IReportGOGraph.GetDnExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go = "")
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// GO - Total
        /// </summary>
        List<string> IReportGOGraph.GetTotalWithGeneSymbol(string go)
        {
            // The total for a GO term is the gene-group list for go, with no threshold applied.
            return GetGeneListWithGeneGroup(go);
        }

        /// <summary>
        /// GO - Up
        /// </summary>
        List<string> IReportGOGraph.GetUpWithGeneSymbol(string sample, string go, Hashtable options)
        {
            // Thresholds come from the report's current UPFoldchange, NormalizedRC and pValue.
            // Example: 2, 1 and 0.05 give "[S1_FC] > 2 AND ([c_Avg_Data_Log2] > 1 OR
            // [e_Avg_Data_Log2] > 1) AND [S1_FC] <> 0 AND [S1_PV] < 0.05".
            string expression = String.Empty;
            string control = GetControlName(sample);
            string experimental = GetExternalName(sample);
            float fold = this.UPFoldchange;
            float norm = this.NormalizedRC;
            float pv = this.pValue;
            expression += "[" + sample + "_FC] > " + fold.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + control + "_Avg_Data_Log2] > " + norm.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + experimental + "_Avg_Data_Log2] > " + norm.ToString(CultureInfo.InvariantCulture);
            // The p-value clause is appended after this, so it must follow the closed parenthesis
            // to stay outside the OR.
            expression += ") AND [" + sample + "_FC] <> 0";
            if (!float.IsNaN(pv))
            {
                expression += " AND [" + sample + "_PV] < " + pv.ToString(CultureInfo.InvariantCulture);
            }
            List<string> result = new List<string>();
            string primaryID;
            // If the expression names a column absent from table, Select throws.
            DataRow[] drs = table.Select(expression);
            for (int i = 0; i < drs.Length; i++)
            {
                // The "as string" cast yields null for a DBNull or non-string key, and that null
                // is kept in the list.
                primaryID = drs[i][this.PrimaryKey] as string;
                result.Add(primaryID);
            }
            // Intersect keeps only IDs in the gene-group list for go, removes duplicates and keeps
            // the selection order.
            result = result.Intersect(this.GetGeneListWithGeneGroup(go)).ToList();
            return result;
        }

        /// <summary>
        /// GO - Dn
        /// </summary>
        List<string> IReportGOGraph.GetDnWithGeneSymbol(string sample, string go, Hashtable options)
        {
            // Mirrors the up list with _FC below DNFoldchange; the same NaN rule decides whether
            // the p-value clause is added.
            string expression = String.Empty;
            string control = GetControlName(sample);
            string experimental = GetExternalName(sample);
            float fold = this.DNFoldchange;
            float norm = this.NormalizedRC;
            float pv = this.pValue;
            expression += "[" + sample + "_FC] < " + fold.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + control + "_Avg_Data_Log2] > " + norm.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + experimental + "_Avg_Data_Log2] > " + norm.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";
            if (!float.IsNaN(pv))
            {
                expression += " AND [" + sample + "_PV] < " + pv.ToString(CultureInfo.InvariantCulture);
            }
            List<string> result = new List<string>();
            string primaryID;
            DataRow[] drs = table.Select(expression);
            for (int i = 0; i < drs.Length; i++)
            {
                primaryID = drs[i][this.PrimaryKey] as string;
                result.Add(primaryID);
            }
            result = result.Intersect(this.GetGeneListWithGeneGroup(go)).ToList();
            return result;
        }
        #endregion

        #region IReportVennController_3

        /// <summary>
        /// GetUp
        /// </summary>
        List<string> IReportVennController_3.GetUp(string sample, List<string> ids, FilterType type, Hashtable options = null)
        {
            // Venn thresholds come from options, and fold change is compared on _FC_Log2 while the
            // zero check uses _FC.
            string expression = String.Empty;
            string control = GetControlName(sample);
            string experimental = GetExternalName(sample);
            // options must be non-null and must hold boxed floats under each of the three keys.
            // Unboxing a missing entry or a value of any other type throws.
            float fold = (float)options["FoldChange(Log2)"];
            float norm = (float)options["ReadCount(Log2)"];
            // Storing float.NaN under "pValue" turns the p-value test off.
            float pv = (float)options["pValue"];
            expression += "[" + sample + "_FC_Log2] > " + fold.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + control + "_Avg_Data_Log2] > " + norm.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + experimental + "_Avg_Data_Log2] > " + norm.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";
            if (!float.IsNaN(pv))
            {
                expression += " AND [" + sample + "_PV] < " + pv.ToString(CultureInfo.InvariantCulture);
            }
            List<string> result = new List<string>();
            string primaryID;
            DataRow[] drs = table.Select(expression);
            for (int i = 0; i < drs.Length; i++)
            {
                primaryID = drs[i][this.PrimaryKey] as string;
                result.Add(primaryID);
            }

            // An empty ids list skips the gene-group filter, so every thresholded row is returned.
            if (ids.Count > 0)
            {
                // Otherwise results are narrowed to the group chosen by ids and type, with
                // duplicates removed.
                result = result.Intersect(this.GetGeneListWithSelectGeneGroup(ids, type)).ToList();
            }

            return result;
        }

        /// <summary>
        /// GetDn
        /// </summary>
        List<string> IReportVennController_3.GetDn(string sample, List<string> ids, FilterType type, Hashtable options = null)
        {
            string expression = String.Empty;
            string control = GetControlName(sample);
            string experimental = GetExternalName(sample);
            float fold = (float)options["FoldChange(Log2)"];
            float norm = (float)options["ReadCount(Log2)"];
            float pv = (float)options["pValue"];
            // Less-than test on _FC_Log2; for example, an option of -1 keeps rows whose fold
            // change is under half.
            expression += "[" + sample + "_FC_Log2] < " + fold.ToString(CultureInfo.InvariantCulture);
            expression += "AND (";
            expression += "[" + control + "_Avg_Data_Log2] > " + norm.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + experimental + "_Avg_Data_Log2] > " + norm.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";
            if (!float.IsNaN(pv))
            {
                expression += " AND [" + sample + "_PV] < " + pv.ToString(CultureInfo.InvariantCulture);
            }
            List<string> result = new List<string>();
            string primaryID;
            DataRow[] drs = table.Select(expression);
            for (int i = 0; i < drs.Length; i++)
            {
                primaryID = drs[i][this.PrimaryKey] as string;
                result.Add(primaryID);
            }

            // As in GetUp, an empty ids list leaves the thresholded rows unfiltered.
            if (ids.Count > 0)
            {
                result = result.Intersect(this.GetGeneListWithSelectGeneGroup(ids, type)).ToList();
            }

            return result;
        }
        #endregion

        #region IReportGeneGraph

        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                // "Chart1" pairs with the average read-count axis title and "Chart2" with the
                // fold-change axis title. A fresh dictionary is built per get.
                Dictionary<string, string> titles = new Dictionary<string, string>();
                titles.Add("Chart1", "Average of Normalized RC (log2)");
                titles.Add("Chart2", "Fold Change (log2)");
                return titles;
            }
        }

        string IReportGeneGraph.GetFoldchange(string key)
        {
            string primaryID;
            // A linear scan finds the first row whose PrimaryKey equals key. If nothing matches,
            // rowNumber stays at Int32.MinValue, which the check below treats as not found.
            int rowNumber = Int32.MinValue;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                primaryID = table.Rows[i][this.PrimaryKey] as string;
                if (primaryID == key)
                {
                    rowNumber = i;
                    break;
                }
            }

            if (rowNumber >= 0)
            {
                DataRow dr = table.Rows[rowNumber];
                List<float> floats = new List<float>();
                // Takes one log2 fold change per comparison, in compareList order. The unboxing
                // cast needs a double, so DBNull or any other type throws.
                foreach (string sample in compareList)
                {
                    double fc = (double)dr[sample + "_FC_Log2"];
                    floats.Add((float)fc);
                }
                // Joins the values with InvariantCulture; for example -1.5 and 0.25 give
                // "-1.5,0.25".
                return String.Join(",", floats.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
            }
            // An unknown key yields an empty string.
            return String.Empty;
        }

        string IReportGeneGraph.GetExpressionValue(string key)
        {
            string primaryID;
            // Same first-match row lookup as GetFoldchange.
            int rowNumber = Int32.MinValue;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                primaryID = table.Rows[i][this.PrimaryKey] as string;
                if (primaryID == key)
                {
                    rowNumber = i;
                    break;
                }
            }

            if (rowNumber >= 0)
            {
                DataRow dr = table.Rows[rowNumber];
                List<string> sampleNames = new List<string>();
                foreach (string sample in compareList)
                {
                    string control = GetControlName(sample);
                    string experimental = GetExternalName(sample);
                    sampleNames.Add(control);
                    sampleNames.Add(experimental);
                }
                // Distinct keeps first-seen order, so a control shared by two comparisons is
                // listed once; pairs (C, X) and (C, Y) give C, X, Y.
                sampleNames = sampleNames.Distinct().ToList();
                List<string> result = new List<string>();
                foreach (string sample in sampleNames)
                {
                    // Reads the sample's _Avg_Data_Log2 value, which must be a double, and writes
                    // it as "name|value", for example "C|3.5,X|5,Y|4.25".
                    double value = (double)dr[sample + "_Avg_Data_Log2"];
                    result.Add(sample + "|" + value.ToString(CultureInfo.InvariantCulture));
                }
                return String.Join(",", result.ToArray());
            }
            return String.Empty;
        }

        string IReportGeneGraph.ErrorMessage
        {
            // The message embeds the primary key column name in brackets, for example "[ID]".
            get { return "[" + PrimaryKey + "] 값을 사용해야 합니다."; }
        }
        #endregion
    }
}
