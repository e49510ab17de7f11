/*
 * Builds row-filter expression text and gene-graph values over a table keyed by Systematic,
 * scoring rows by detection flags and single-column raw log2 values. The IReportInfo members list
 * the fold, raw log2 and p-value options with their preselected indexes. GetSignificantExpression,
 * the GO builders and the Venn builders each join three parts with AND. These are a fold test, a
 * flag test that checks the column on the side the change points to, and an intensity test over
 * the control and external _Raw_Log2 columns. The GO builders replace float.MinValue sentinels
 * with the inherited UPFoldchange, DNFoldchange and NormalizedRC. The gene-graph members find a
 * row by Systematic in the inherited table and read its log2 fold and raw log2 columns for
 * compareList.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace ExcelAddIn1.Reports.Version2
{
    public class MA_AgilentSingleOneReport : Report, IReportInfo, IReportController, IReportGOGraph, IReportGeneGraph, IReportVennController_2, IReportVennController_1, IReportVennController
    {
        public MA_AgilentSingleOneReport(ReportInfo ri) : base(ri)
        {
            // GetFoldchange and GetExpressionValue match lookup keys against this column, and
            // ErrorMessage shows its name in brackets.
            this.PrimaryKey = "Systematic";
        }

        string IReportInfo.FC_Title_Values
        {
            get
            {
                return "Fold change";
            }
        }

        string[] IReportInfo.FC_Values
        {
            get
            {
                // Linear fold thresholds as text; Default_FC_Index 2 preselects "2".
                return new string[] { "1.3", "1.5", "2", "3", "4" };
            }
        }

        int IReportInfo.Default_FC_Index
        {
            get
            {
                return 2;
            }
        }

        string IReportInfo.B_Controller_Title
        {
            get
            {
                return "Raw (log2)";
            }
        }

        string[] IReportInfo.NRC_Values
        {
            get
            {
                // Raw log2 cutoffs; the chosen one is compared with single _Raw_Log2 columns, not
                // averages.
                return new string[] { "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10" };
            }
        }

        int IReportInfo.Default_NRC_Index
        {
            get
            {
                // Index 5 preselects "1" from NRC_Values.
                return 5;
            }
        }

        string IReportInfo.C_Controller_Title
        {
            get
            {
                return "p-value";
            }
        }

        string[] IReportInfo.PV_Values
        {
            get
            {
                return new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" };
            }
        }

        int IReportInfo.Default_PV_Index
        {
            get
            {
                // Index 0 preselects "-", the first PV_Values entry.
                return 0;
            }
        }

        string IReportInfo.GeneGraphTitle
        {
            get
            {
                return "Selected Gene Plot (Systematic)";
            }
        }

        /// <summary>
        /// Joins a fold clause chosen by foldType, a detection-flag clause and an intensity clause.
        /// Example with sample S, control C, external E, FoldType.Up, upfold 2 and raw_log2 1:
        /// ([S_FC] &gt; 2) AND (([S_FC] &gt; 1 AND [E_Flags] = 'P') OR ([S_FC] &lt; 1 AND [C_Flags]
        /// = 'P')) AND ([C_Raw_Log2] &gt; 1 OR [E_Raw_Log2] &gt; 1).
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float raw_log2, float pValue, FoldType foldType)
        {
            string exp = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);

            if (foldType == FoldType.Both)
            {
                // Both keeps changes either way. Numbers use the invariant culture, so decimals
                // are always written with '.'.
                exp = $"([{sample}_FC] > {upfold.ToString(CultureInfo.InvariantCulture)}OR[{sample}_FC] < {dnfold.ToString(CultureInfo.InvariantCulture)})";
            }
            else if (foldType == FoldType.Up)
            {
                exp = $"([{sample}_FC] > {upfold.ToString(CultureInfo.InvariantCulture)})";
            }
            else if (foldType == FoldType.Dn)
            {
                exp = $"([{sample}_FC] < {dnfold.ToString(CultureInfo.InvariantCulture)})";
            }

            // The flag follows the direction of change: FC above 1 needs the external column
            // flagged 'P', and FC below 1 needs the control column. A row with FC exactly 1 passes
            // neither branch and is dropped.
            exp += " AND (";
            exp += $"([{sample}_FC] > 1 AND [{externalName}_Flags] = 'P')";
            exp += " OR ";
            exp += $"([{sample}_FC] < 1 AND [{controlName}_Flags] = 'P')";
            exp += ")";

            // Either side's raw log2 above the cutoff satisfies the intensity test.
            exp += " AND (";
            exp += $"[{controlName}_Raw_Log2] > {raw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += " OR ";
            exp += $"[{externalName}_Raw_Log2] > {raw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += ")";

            return exp;
        }

        /// <summary>
        /// Only the GO membership test is returned, in parentheses; a null or empty go gives "()".
        /// </summary>
        string IReportGOGraph.GetTotalExpression(string go = "")
        {
            string goExp = "";

            if (!String.IsNullOrEmpty(go))
            {
                goExp += "[" + go + "] = 'O'";
            }

            return $"({goExp})";
        }

        /// <summary>
        /// Up filter for one sample with the same flag and intensity clauses as
        /// GetSignificantExpression. float.MinValue in p1 or p2 means use the report's UPFoldchange
        /// or NormalizedRC.
        /// </summary>
        string IReportGOGraph.GetUpExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go ="")
        {
            string exp = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);


            // Example: p1 = 1.5 writes [S_FC] > 1.5, while leaving the default takes UPFoldchange
            // instead.
            float newFold = float.MinValue == p1 ? UPFoldchange : p1;
            float newRaw_log2 = float.MinValue == p2 ? this.NormalizedRC : p2;

            // A non-empty go puts its 'O' test first, joined with AND, so it only narrows the
            // result.
            if (!String.IsNullOrEmpty(go))
            {
                exp += "[" + go + "] = 'O'";
                exp += " AND ";
            }

            exp += $"([{sample}_FC] > {newFold.ToString(CultureInfo.InvariantCulture)})";

            exp += " AND (";
            // With a fold threshold of 1 or more, FC is above 1 here, so only this branch can hold
            // and the external flag must be 'P'.
            exp += $"([{sample}_FC] > 1 AND [{externalName}_Flags] = 'P')";
            exp += " OR ";
            exp += $"([{sample}_FC] < 1 AND [{controlName}_Flags] = 'P')";
            exp += ")";

            exp += " AND (";
            exp += $"[{controlName}_Raw_Log2] > {newRaw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += " OR ";
            exp += $"[{externalName}_Raw_Log2] > {newRaw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += ")";

            // The outer parentheses keep the whole filter a single operand.
            return $"({exp})";
        }

        /// <summary>
        /// Down counterpart: DNFoldchange is the default threshold and the fold test is less-than.
        /// </summary>
        string IReportGOGraph.GetDnExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go="")
        {
            string exp = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);

            float newFold = float.MinValue == p1 ? DNFoldchange : p1;
            float newRaw_log2 = float.MinValue == p2 ? this.NormalizedRC : p2;

            if (!String.IsNullOrEmpty(go))
            {
                exp += "[" + go + "] = 'O'";
                exp += " AND ";
            }

            exp += $"([{sample}_FC] < {newFold.ToString(CultureInfo.InvariantCulture)})";

            exp += " AND (";
            // With a threshold of 1 or less, FC is below 1 here, so only the second branch can
            // hold and the control flag must be 'P'.
            exp += $"([{sample}_FC] > 1 AND [{externalName}_Flags] = 'P')";
            exp += " OR ";
            exp += $"([{sample}_FC] < 1 AND [{controlName}_Flags] = 'P')";
            exp += ")";

            exp += " AND (";
            exp += $"[{controlName}_Raw_Log2] > {newRaw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += " OR ";
            exp += $"[{externalName}_Raw_Log2] > {newRaw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += ")";

            return $"({exp})";
        }

        /// <summary>
        /// Venn up filter: the fold test compares the log2 column with fvlog2, while the flag
        /// branches still compare the linear FC with 1.
        /// </summary>
        string IReportVennController_1.GetUpExpression(string sample, float fvlog2, float raw_log2, float pValue)
        {
            string exp = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);

            exp = $"([{sample}_FC_Log2] > {fvlog2.ToString(CultureInfo.InvariantCulture)})";
            exp += " AND (";
            exp += $"([{sample}_FC] > 1 AND [{externalName}_Flags] = 'P')";
            exp += " OR ";
            exp += $"([{sample}_FC] < 1 AND [{controlName}_Flags] = 'P')";
            exp += ")";

            // All thresholds come from the arguments; no report defaults are read here.
            exp += " AND (";
            exp += $"[{controlName}_Raw_Log2] > {raw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += " OR ";
            exp += $"[{externalName}_Raw_Log2] > {raw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += ")";

            return exp;
        }

        /// <summary>
        /// Venn down filter, the same as the up filter apart from the less-than log2 fold test.
        /// </summary>
        string IReportVennController_1.GetDnExpression(string sample, float fvlog2, float raw_log2, float pValue)
        {
            string exp = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);

            exp = $"([{sample}_FC_Log2] < {fvlog2.ToString(CultureInfo.InvariantCulture)})";
            exp += " AND (";
            exp += $"([{sample}_FC] > 1 AND [{externalName}_Flags] = 'P')";
            exp += " OR ";
            exp += $"([{sample}_FC] < 1 AND [{controlName}_Flags] = 'P')";
            exp += ")";

            exp += " AND (";
            exp += $"[{controlName}_Raw_Log2] > {raw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += " OR ";
            exp += $"[{externalName}_Raw_Log2] > {raw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += ")";
            return exp;
        }


        /// <summary>
        /// A new dictionary is built on each read. Chart1 is titled plain raw log2 because
        /// GetExpressionValue here reads single _Raw_Log2 columns.
        /// </summary>
        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();

                dic.Add("Chart1", "Raw (log2)");
                dic.Add("Chart2", "Fold Change (log2)");

                return dic;
            }
        }


        /// <summary>
        /// Returns the log2 FC of the first row whose Systematic value equals key, one per
        /// compared sample, joined by commas. An empty string means no match.
        /// </summary>
        string IReportGeneGraph.GetFoldchange(string key)
        {

            string syst;

            // int.MinValue marks not found; any match sets it to 0 or higher, which the check
            // below relies on.
            int rowIndex = int.MinValue;

            for (int i = 0; i < table.Rows.Count; i++)
            {
                // as string yields null for a DBNull or non-string cell, which never equals a
                // non-null key.
                syst = table.Rows[i][this.PrimaryKey] as string;

                if (syst == key)
                {
                    rowIndex = i;
                    // Only the first matching row is used; duplicates further down are never read.
                    break;
                }
            }

            if (rowIndex >= 0)
            {
                DataRow dr = table.Rows[rowIndex];

                List<float> foldList = new List<float>();

                foreach (string sample in this.compareList)
                {
                    // The cell must hold a boxed double; a DBNull or other type throws
                    // InvalidCastException on this cast.
                    double fold = (double)dr[sample + "_FC_Log2"];

                    foldList.Add((float)fold);
                }

                // Invariant formatting keeps '.' as the decimal mark, so values never clash with
                // the comma delimiter.
                return string.Join(",", foldList.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns name|value pairs of raw log2 for each distinct control and external prefix of
        /// the compared samples, or an empty string when key matches no row.
        /// </summary>
        string IReportGeneGraph.GetExpressionValue(string key)
        {
            string syst;

            int rowIndex = int.MinValue;

            for (int i = 0; i < table.Rows.Count; i++)
            {
                syst = table.Rows[i][this.PrimaryKey] as string;

                if (syst == key)
                {
                    rowIndex = i;
                    break;
                }
            }

            if (rowIndex >= 0)
            {
                DataRow dr = table.Rows[rowIndex];

                List<string> colPrefixs = new List<string>();

                foreach (string sample in this.compareList)
                {
                    string controlName = this.GetControlName(sample);
                    string externalName = this.GetExternalName(sample);

                    colPrefixs.Add(controlName);
                    colPrefixs.Add(externalName);
                }

                // Example: samples sharing control C with externals E1 and E2 collect C, E1, C,
                // E2, and this keeps C, E1, E2.
                colPrefixs = colPrefixs.Distinct().ToList();

                List<string> expList = new List<string>();

                foreach (string sample in colPrefixs)
                {
                    // Reads the single raw log2 column, the same one the intensity clauses test.
                    double rawLog2 = (double)dr[sample + "_Raw_Log2"];
                    // The pipe separates name and value so commas remain the pair delimiter, as in
                    // "C|8.2,E1|7.9".
                    expList.Add(sample + "|" + rawLog2.ToString(CultureInfo.InvariantCulture));
                }

                return string.Join(",", expList.ToArray());
            }

            return string.Empty;
        }

        string IReportGeneGraph.ErrorMessage
        {
            get
            {
                // A Korean message that names the PrimaryKey column in brackets.
                return "[" + this.PrimaryKey + "] 값을 사용해야 합니다.";
            }
        }
    }
}
