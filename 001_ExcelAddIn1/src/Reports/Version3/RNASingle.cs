/*
 * Picks features out of one report table by building DataTable filter strings. Each filter tests
 * the comparison's fold change and asks that the log2 normalized read count of the control or the
 * experimental sample pass a minimum; matching primary-key values are returned. Column prefixes
 * come from GetControlName and GetExternalName applied to the comparison name, so every filter
 * needs columns such as sample_FC, sample_FC_Log2 and name_NRC_Log2 to exist in table. GO lists
 * read their thresholds from the report's current settings and Venn lists read them from an
 * options Hashtable; both then narrow the IDs by intersecting with a gene-group list. Gene-graph
 * members find one row by its ID and serialise per-sample values into comma-separated strings for
 * charting.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Data;


namespace ExcelAddIn1.Reports.Version3
{
    public class RNASingle : Report, IReportInfo, IReportController, IReportGOGraph, IReportGeneGraph, IReportVennController_3, IReportVennController, IReportUpdater
    {
        /// <summary>
        /// PrimaryKey names the column whose string values the list methods return and the
        /// gene-graph lookups match against a key.
        /// </summary>
        public RNASingle(ReportInfo ri) : base(ri)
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
            get { return "Normalized Data (log2)"; }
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
        /// Index 4 into PV_Values selects "0.05"; index 0 is the "-" entry.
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
            // Returns a DataTable filter made of a fold-change clause chosen by foldType, ANDed
            // with a read-count clause on the two samples. Numbers are formatted with
            // InvariantCulture so the expression parser sees a decimal point, never a locale
            // comma. Example: sample "S1", upfold 2, normalizedRC 1 and FoldType.Up give
            // "(([S1_FC] > 2) AND ([c_NRC_Log2] > 1 OR [e_NRC_Log2] > 1))", where c and e are the
            // control and experimental names for S1.
            string result = string.Empty;
            string control = GetControlName(sample);
            string experimental = GetExternalName(sample);

            // Both keeps rows above upfold or below dnfold; Up and Dn each keep one side only.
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

            // The read-count test is ORed across the two samples, so a feature counts if it is
            // expressed in either one.
            result += " AND (";
            result += "[" + control + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            result += " OR ";
            result += "[" + experimental + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            result += ")";

            // The outer parentheses wrap the whole filter, so it acts as one unit when combined
            // with other clauses.
            return "(" + result + ")";
        }

        #region IReportGOGraph

        /// <summary>
        /// This report does not support the three expression builders, and every call to them
        /// throws. The list-returning WithGeneSymbol members below supply the GO graph instead.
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
        /// Total
        /// </summary>
        List<string> IReportGOGraph.GetTotalWithGeneSymbol(string go)
        {
            // The total for a GO term is the gene-group list for go, with no threshold applied.
            return GetGeneListWithGeneGroup(go);
        }

        /// <summary>
        /// Up
        /// </summary>
        List<string> IReportGOGraph.GetUpWithGeneSymbol(string sample, string go, Hashtable options)
        {
            // Thresholds come from the report's current UPFoldchange and NormalizedRC. Rows whose
            // _FC is exactly 0 are also dropped. Example: UPFoldchange 2 and NormalizedRC 1 give
            // "[S1_FC] > 2 AND ([c_NRC_Log2] > 1 OR [e_NRC_Log2] > 1) AND [S1_FC] <> 0".
            string expression = String.Empty;
            string control = GetControlName(sample);
            string experimental = GetExternalName(sample);
            float fold = this.UPFoldchange;
            float norm = this.NormalizedRC;
            expression += "[" + sample + "_FC] > " + fold.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + control + "_NRC_Log2] > " + norm.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + experimental + "_NRC_Log2] > " + norm.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";
            List<string> result = new List<string>();
            string primaryID;
            // If the expression names a column that table lacks, Select throws instead of
            // returning an empty array.
            DataRow[] drs = table.Select(expression);
            for (int i = 0; i < drs.Length; i++)
            {
                // The "as string" cast gives null for a DBNull or non-string key, and that null is
                // still added.
                primaryID = drs[i][this.PrimaryKey] as string;
                result.Add(primaryID);
            }
            // Intersect keeps only IDs that are also in the gene-group list for go. It removes
            // duplicates and keeps the order of the selected rows.
            result = result.Intersect(this.GetGeneListWithGeneGroup(go)).ToList();
            return result;
        }

        /// <summary>
        /// Dn
        /// </summary>
        List<string> IReportGOGraph.GetDnWithGeneSymbol(string sample, string go, Hashtable options)
        {
            // Mirrors the up list, but keeps rows whose _FC is below DNFoldchange.
            string expression = String.Empty;
            string control = GetControlName(sample);
            string experimental = GetExternalName(sample);
            float fold = this.DNFoldchange;
            float norm = this.NormalizedRC;
            expression += "[" + sample + "_FC] < " + fold.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + control + "_NRC_Log2] > " + norm.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + experimental + "_NRC_Log2] > " + norm.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";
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
        /// Up
        /// </summary>
        List<string> IReportVennController_3.GetUp(string sample, List<string> ids, FilterType type, Hashtable options = null)
        {
            // Unlike the GO lists, thresholds come from options, and fold change is tested on the
            // _FC_Log2 column while the zero check still uses _FC. options must be non-null and
            // must hold boxed floats under "FoldChange(Log2)" and "ReadCount(Log2)". Unboxing a
            // missing entry or a value of any other type throws.
            string expression = String.Empty;
            string control = GetControlName(sample);
            string experimental = GetExternalName(sample);
            float fold = (float)options["FoldChange(Log2)"];
            float norm = (float)options["ReadCount(Log2)"];
            expression += "[" + sample + "_FC_Log2] > " + fold.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + control + "_NRC_Log2] > " + norm.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + experimental + "_NRC_Log2] > " + norm.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";
            List<string> result = new List<string>();
            string primaryID;
            DataRow[] drs = table.Select(expression);
            for (int i = 0; i < drs.Length; i++)
            {
                primaryID = drs[i][this.PrimaryKey] as string;
                result.Add(primaryID);
            }

            // An empty ids list applies no gene-group filter, so every row that passes the
            // thresholds is returned.
            if (ids.Count > 0)
            {
                // Otherwise results are narrowed to the group chosen by ids and type, with
                // duplicates removed.
                result = result.Intersect(this.GetGeneListWithSelectGeneGroup(ids, type)).ToList();
            }

            return result;
        }

        /// <summary>
        /// Dn
        /// </summary>
        List<string> IReportVennController_3.GetDn(string sample, List<string> ids, FilterType type, Hashtable options = null)
        {
            // Mirrors GetUp with a less-than test on _FC_Log2. For example, an option of -1 keeps
            // rows whose log2 fold change is below -1, that is, under half.
            string expression = String.Empty;
            string control = GetControlName(sample);
            string experimental = GetExternalName(sample);
            float fold = (float)options["FoldChange(Log2)"];
            float norm = (float)options["ReadCount(Log2)"];
            expression += "[" + sample + "_FC_Log2] < " + fold.ToString(CultureInfo.InvariantCulture);
            expression += "AND (";
            expression += "[" + control + "_NRC_Log2] > " + norm.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + experimental + "_NRC_Log2] > " + norm.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";
            List<string> result = new List<string>();
            string primaryID;
            DataRow[] drs = table.Select(expression);
            for (int i = 0; i < drs.Length; i++)
            {
                primaryID = drs[i][this.PrimaryKey] as string;
                result.Add(primaryID);
            }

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
                // "Chart1" pairs with the read-count axis title and "Chart2" with the fold-change
                // axis title. A new dictionary is built on each get.
                Dictionary<string, string> titles = new Dictionary<string, string>();
                titles.Add("Chart1", "Normalized RC (log2)");
                titles.Add("Chart2", "Fold Change (log2)");
                return titles;
            }
        }

        string IReportGeneGraph.GetFoldchange(string key)
        {
            string primaryID;
            // A linear scan finds the first row whose PrimaryKey value equals key. If nothing
            // matches, rowNumber stays at Int32.MinValue, which the check below treats as not
            // found.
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
                // Takes one value per comparison, in compareList order, from its _FC_Log2 column.
                // The unboxing cast needs a double there, so DBNull or any other type throws.
                foreach (string sample in compareList)
                {
                    double fc = (double)dr[sample + "_FC_Log2"];
                    floats.Add((float)fc);
                }
                // Joins the values with InvariantCulture; for example -1.5 and 0.25 give
                // "-1.5,0.25".
                return String.Join(",", floats.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
            }
            // An unknown key yields an empty string, not an error.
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
                // Collects the control and experimental names of every comparison.
                foreach (string sample in compareList)
                {
                    string control = GetControlName(sample);
                    string experimental = GetExternalName(sample);
                    sampleNames.Add(control);
                    sampleNames.Add(experimental);
                }
                // Distinct drops repeats but keeps first-seen order, so a control shared by
                // several comparisons appears once. Example: pairs (C, X) and (C, Y) give C, X, Y.
                sampleNames = sampleNames.Distinct().ToList();
                List<string> result = new List<string>();
                foreach (string sample in sampleNames)
                {
                    double value = (double)dr[sample + "_NRC_Log2"];
                    // Each entry is "name|value", so the earlier example might yield
                    // "C|3.5,X|5,Y|4.25".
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

        #region IReportUpdater

        /// <summary>
        /// Both updater members return false and change nothing, so this report always reports
        /// itself as not updateable.
        /// </summary>
        bool IReportUpdater.IsUpdateable()
        {
            return false;
        }

        bool IReportUpdater.UpdateReport()
        {
            return false;
        }
        #endregion
    }
}
