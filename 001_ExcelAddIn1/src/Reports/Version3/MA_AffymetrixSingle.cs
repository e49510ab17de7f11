/*
 * Builds DataTable filter expressions and single-row lookups for a report keyed by "Probe Set ID",
 * whose expression levels are per-group normalized log2 columns with the suffix _NData_Log2.
 * Selection methods join a fold-change bound, an either-group level bound and a nonzero
 * fold-change test, and run the string through table.Select. They collect the key column of the
 * matching rows and intersect it with a GO group or a selected gene group. The gene-graph members
 * locate one row by key and return its values as comma-joined text. Column names come from
 * appending suffixes to sample and group names, so those exact headers must exist.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ExcelAddIn1.Reports.Version3
{
    /// <summary>
    /// Only the list-returning GO members do work here; the three GO expression-string members
    /// throw NotSupportedException.
    /// </summary>
    public class MA_AffymetrixSingle : Report, IReportInfo, IReportController, IReportGOGraph, IReportGeneGraph, IReportVennController_3, IReportVennController
    {
        public MA_AffymetrixSingle(ReportInfo ri) : base(ri)
        {
            // The selections, the lookups and ErrorMessage all read this key column.
            PrimaryKey = "Probe Set ID";
        }

        /// <summary>
        /// Only the normalized types vary with ri.AnalysisType: in a repeat mode "A" with
        /// NormalizedRC gives "A_Avg_NData", and in any other mode it gives "A_NData". The filters
        /// below write the _NData_Log2 names directly and do not call this method.
        /// </summary>
        public override string GetHeaderName(string name, HEADERTYPE type)
        {
            if (type == HEADERTYPE.Foldchange)
            {
                return name + "_FC";
            }
            else if (type == HEADERTYPE.Foldchange_Log2)
            {
                return name + "_FC_Log2";
            }
            else if (type == HEADERTYPE.NormalizedRC)
            {
                if (ri.AnalysisType == AnalysisType.Repeat || ri.AnalysisType == AnalysisType.Repeat_One || ri.AnalysisType == AnalysisType.Repeat_Two)
                    return name + "_Avg_NData";
                else
                    return name + "_NData";
            }
            else if (type == HEADERTYPE.NormalizedRC_Log2)
            {
                if (ri.AnalysisType == AnalysisType.Repeat || ri.AnalysisType == AnalysisType.Repeat_One || ri.AnalysisType == AnalysisType.Repeat_Two)
                    return name + "_Avg_NData_Log2";
                else
                    return name + "_NData_Log2";
            }
            else if (type == HEADERTYPE.pValue)
            {
                return name + "_PV";
            }

            // Header types not matched above give an empty string.
            return "";
        }

        #region -"=== IReportInfo ==="
        string IReportInfo.FC_Title_Values { get { return "Fold change"; } }
        string[] IReportInfo.FC_Values { get { return new string[] { "1.3", "1.5", "2", "3", "4" }; } }
        /// <summary>
        /// Index 2 of FC_Values, which gives a default of "2".
        /// </summary>
        int IReportInfo.Default_FC_Index { get { return 2; } }

        string IReportInfo.B_Controller_Title { get { return "Normalized data (log2)"; } }
        string[] IReportInfo.NRC_Values { get { return new string[] { "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10" }; } }
        /// <summary>
        /// Index 5 of NRC_Values, which gives a default of "1".
        /// </summary>
        int IReportInfo.Default_NRC_Index { get { return 5; } }

        string IReportInfo.C_Controller_Title { get { return "p-value"; } }
        string[] IReportInfo.PV_Values { get { return new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" }; } }
        /// <summary>
        /// Index 4 of PV_Values, which gives a default of "0.05".
        /// </summary>
        int IReportInfo.Default_PV_Index { get { return 4; } }

        string IReportInfo.GeneGraphTitle { get { return "Selected Gene Plot (Probe Set ID)"; } }
        #endregion

        #region -"=== IReportController ==="
        /// <summary>
        /// Returns a filter string. foldType picks the fold test: Up and Dn keep one side and Both
        /// combines them. Next, the control or the external group's log2 level must exceed
        /// normalizedRC. Example: sample S, Up, upfold 2, normalizedRC 1 gives "(([S_FC] &gt; 2)
        /// AND ([C_NData_Log2] &gt; 1 OR [E_NData_Log2] &gt; 1)) AND [S_FC] &lt;&gt; 0". C and E
        /// come from GetControlName and GetExternalName.
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType = FoldType.Both)
        {
            string expression = "";

            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            if (foldType == FoldType.Both)
            {
                expression += "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + "OR[" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";

            }
            else if (foldType == FoldType.Up)
            {
                // Invariant formatting writes 1.5 as "1.5" even where the locale uses a comma,
                // which keeps the expression parseable.
                expression += "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Dn)
            {
                expression += "([" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }

            expression += " AND (";
            expression += "[" + controlName + "_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";

            expression += "[" + externalName + "_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);

            expression += ")";


            // The outer test drops rows with a zero fold change whatever the level condition says.
            return "(" + expression + ") AND [" + sample + "_FC] <> 0";
        }
        #endregion

        #region -"=== IReportGOGraph ==="
        /// <summary>
        /// Throws for every argument, as do the two members after it.
        /// </summary>
        string IReportGOGraph.GetTotalExpression(string go)
        {
            throw new System.NotSupportedException();
        }
        string IReportGOGraph.GetUpExpression(string sample, float p1, float p2, float p3, string go)
        {
            throw new System.NotSupportedException();
        }
        string IReportGOGraph.GetDnExpression(string sample, float p1, float p2, float p3, string go)
        {
            throw new System.NotSupportedException();
        }

        List<string> IReportGOGraph.GetTotalWithGeneSymbol(string go)
        {
            // The GO total is the group's key list, with no cutoff applied.
            return GetGeneListWithGeneGroup(go);
        }

        /// <summary>
        /// Up-regulated genes, using the report's current thresholds, narrowed to the given GO
        /// group.
        /// </summary>
        List<string> IReportGOGraph.GetUpWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string exStr = "";
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);
            // The cutoffs come from the report's current properties; neither options nor any
            // argument sets them.
            float fc = UPFoldchange;
            float nr = NormalizedRC;

            exStr += "[" + sample + "_FC] > " + fc.ToString(CultureInfo.InvariantCulture);
            exStr += " AND (";
            exStr += "[" + controlName + "_NData_Log2] > " + nr.ToString(CultureInfo.InvariantCulture);
            exStr += " OR ";
            exStr += "[" + externalName + "_NData_Log2] > " + nr.ToString(CultureInfo.InvariantCulture);
            exStr += ") AND [" + sample + "_FC] <> 0";

            List<string> returnList = new List<string>();
            // Select throws when a named column does not exist, so the sample needs _FC and both
            // groups need _NData_Log2.
            DataRow[] rows = table.Select(exStr);
            for (int i = 0; i < rows.Length; i++)
            {
                // A non-string key becomes null through the as cast and is kept in the list.
                string item = rows[i][PrimaryKey] as string;
                returnList.Add(item);
            }

            // Intersect also removes duplicate keys, keeping the order of the selected rows.
            returnList = returnList.Intersect(GetGeneListWithGeneGroup(go)).ToList();
            return returnList;
        }

        /// <summary>
        /// Down counterpart: DNFoldchange with a less-than test on the linear _FC column, so 0.5
        /// keeps rows below half; the level, nonzero and GO steps match the up method.
        /// </summary>
        List<string> IReportGOGraph.GetDnWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string exStr = "";
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);
            float fc = DNFoldchange;
            float nr = NormalizedRC;

            exStr += "[" + sample + "_FC] < " + fc.ToString(CultureInfo.InvariantCulture);
            exStr += " AND (";
            exStr += "[" + controlName + "_NData_Log2] > " + nr.ToString(CultureInfo.InvariantCulture);
            exStr += " OR ";
            exStr += "[" + externalName + "_NData_Log2] > " + nr.ToString(CultureInfo.InvariantCulture);
            exStr += ") AND [" + sample + "_FC] <> 0";


            List<string> returnList = new List<string>();
            DataRow[] rows = table.Select(exStr);
            for (int i = 0; i < rows.Length; i++)
            {
                string item = rows[i][PrimaryKey] as string;
                returnList.Add(item);
            }

            returnList = returnList.Intersect(GetGeneListWithGeneGroup(go)).ToList();
            return returnList;
        }

        #endregion

        #region-"=== IReportVennController_3 ==="
        /// <summary>
        /// Both cutoffs are unboxed from options, so each key must exist and hold a boxed float.
        /// With upfc 1 and nr 1, a row passes when [S_FC_Log2] exceeds 1, either group's
        /// _NData_Log2 exceeds 1, and [S_FC] is nonzero.
        /// </summary>
        List<string> IReportVennController_3.GetUp(string sample, List<string> ids, FilterType type, Hashtable options)
        {
            string expression = "";

            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);
            float upfc = (float)options["FoldChange(Log2)"];
            float nr = (float)options["ReadCount(Log2)"];

            expression += "[" + sample + "_FC_Log2] > " + upfc.ToString(CultureInfo.InvariantCulture);
            expression += "AND (";
            expression += "[" + controlName + "_NData_Log2] > " + nr.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_NData_Log2] > " + nr.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";


            List<string> geneList = new List<string>();
            DataRow[] rows = table.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                string item = rows[i][PrimaryKey] as string;
                geneList.Add(item);
            }

            // With no ids, the raw Select keys are returned unfiltered, and they may contain
            // duplicates.
            if (ids.Count > 0)
            {
                geneList = geneList.Intersect(GetGeneListWithSelectGeneGroup(ids, type)).ToList();
            }
            return geneList;
        }

        /// <summary>
        /// Shares the "FoldChange(Log2)" key with GetUp but tests less-than, so the down cutoff is
        /// a log2 value such as -1.
        /// </summary>
        List<string> IReportVennController_3.GetDn(string sample, List<string> ids, FilterType type, Hashtable options)
        {
            string expression = "";

            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);
            float dnfc = (float)options["FoldChange(Log2)"];
            float nr = (float)options["ReadCount(Log2)"]; 

            expression += "[" + sample + "_FC_Log2] < " + dnfc.ToString(CultureInfo.InvariantCulture);
            expression += "AND (";
            expression += "[" + controlName + "_NData_Log2] > " + nr.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_NData_Log2] > " + nr.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";

            List<string> geneList = new List<string>();
            DataRow[] rows = table.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                string item = rows[i][PrimaryKey] as string;
                geneList.Add(item);
            }

            if (ids.Count > 0)
            {
                geneList = geneList.Intersect(GetGeneListWithSelectGeneGroup(ids, type)).ToList();
            }
            return geneList;
        }
        #endregion

        #region -"IReportGeneGraph"
        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                // A fresh dictionary is built on each read; Chart1 labels the normalized log2 data
                // and Chart2 the log2 fold change.
                Dictionary<string, string> axisYTitle = new Dictionary<string, string>();
                axisYTitle.Add("Chart1", "Normailzed Data (log2)");
                axisYTitle.Add("Chart2", "Fold Change (log2)");

                return axisYTitle;
            }
        }

        /// <summary>
        /// Returns the log2 fold changes, joined with commas, for the first row whose key
        /// matches. Returns an empty string when no row matches.
        /// </summary>
        string IReportGeneGraph.GetFoldchange(string key)
        {
            string id = "";

            // int.MinValue stands for no match, and the loop breaks at the first equal key.
            int index = int.MinValue;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                id = table.Rows[i][PrimaryKey] as string;
                if (id == key)
                {
                    index = i;
                    break;
                }
            }

            if (index >= 0)
            {
                DataRow row = table.Rows[index];
                List<float> foldChanges = new System.Collections.Generic.List<float>();
                foreach (string item in compareList)
                {
                    // The unboxing cast needs a non-null double cell, and the values come out in
                    // compareList order.
                    double foldChange = (double)row[item + "_FC_Log2"];
                    foldChanges.Add((float)foldChange);
                }

                // Each value is narrowed to float before invariant formatting, so the output
                // carries float precision only.
                return string.Join(",", foldChanges.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Gathers each compared sample's control and external group names, de-duplicates them in
        /// first-seen order, and emits "group|value" from each group's _NData_Log2 cell. Two
        /// samples sharing control C with externals E1 and E2 yield three pairs. An unmatched key
        /// returns an empty string.
        /// </summary>
        string IReportGeneGraph.GetExpressionValue(string key)
        {
            string id = "";

            int index = int.MinValue;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                id = table.Rows[i][PrimaryKey] as string;
                if (id == key)
                {
                    index = i;
                    break;
                }
            }

            if (index >= 0)
            {
                DataRow row = table.Rows[index];
                List<string> groupNames = new System.Collections.Generic.List<string>();

                foreach (string item in compareList)
                {
                    string controlName = GetControlName(item);
                    string externalName = GetExternalName(item);

                    groupNames.Add(controlName);
                    groupNames.Add(externalName);
                }

                groupNames = groupNames.Distinct().ToList();
                List<string> values = new List<string>();

                foreach (string item in groupNames)
                {
                    // Throws if the group's cell is DBNull or not a double.
                    double value = (double)row[item + "_NData_Log2"];
                    values.Add(item + "|" + value.ToString(CultureInfo.InvariantCulture));
                }

                return string.Join(",", values.ToArray());
            }
            else
                return string.Empty;
        }

        string IReportGeneGraph.ErrorMessage
        {
            // The bracketed name is built from PrimaryKey, so the message tracks the key column.
            get { return "[" + PrimaryKey + "] 값을 사용해야 합니다."; }
        }
        #endregion

    }
}
