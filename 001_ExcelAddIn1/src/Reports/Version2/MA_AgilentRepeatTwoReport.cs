/*
 * Builds row-filter expression text over a gene table keyed by the Systematic column, and supplies
 * the threshold choices behind those filters. The filters test linear and log2 fold change,
 * averaged raw log2 signal and a per-sample p-value. The IReportInfo members list the fold, raw
 * log2 and p-value options and their preselected indexes. GetSignificantExpression, the GO
 * builders and the Venn builders each join a fold test with AND to the same intensity clause,
 * which passes when the sample's control or external average exceeds the cutoff. The GO builders
 * fall back to the inherited UPFoldchange, DNFoldchange, NormalizedRC and pValue when given
 * sentinel arguments. The gene-graph members scan the inherited table for one key and read its
 * numeric columns for each sample in compareList.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace ExcelAddIn1.Reports.Version2
{
    public class MA_AgilentRepeatTwoReport : Report, IReportInfo, IReportController, IReportGOGraph, IReportGeneGraph, IReportVennController_2, IReportVennController_1, IReportVennController
    {
        public MA_AgilentRepeatTwoReport(ReportInfo ri) : base(ri)
        {
            // GetFoldchange and GetExpressionValue compare every lookup key with this column, and
            // ErrorMessage shows the same name in brackets.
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
                // Linear fold-change thresholds, kept as text; Default_FC_Index picks which one
                // starts selected.
                return new string[] { "1.3", "1.5", "2", "3", "4" };
            }
        }

        int IReportInfo.Default_FC_Index
        {
            get
            {
                // Zero-based index into FC_Values, so 2 preselects "2", a twofold change.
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
                // Raw log2 cutoff choices as text; a chosen cutoff is what the builders below
                // compare with the _Avg_Raw_Log2 columns.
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
                // Index 3 preselects "0.01" from PV_Values.
                return 3;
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
        /// Joins three parts: a fold clause chosen by foldType, an intensity clause that passes
        /// when either the control or the external average exceeds raw_log2, and a p-value clause
        /// unless pValue is NaN. Example with sample S, control C, external E, FoldType.Up, upfold
        /// 2, raw_log2 1 and pValue 0.05: ([S_FC] &gt; 2) AND ([C_Avg_Raw_Log2] &gt; 1 OR
        /// [E_Avg_Raw_Log2] &gt; 1) AND [S_PV] &lt; 0.05.
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float raw_log2, float pValue, FoldType foldType)
        {
            string exp = string.Empty;
            // Both prefixes come from the inherited name lookups for this sample and name the
            // averaged raw log2 columns tested below.
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);

            if (foldType == FoldType.Both)
            {
                // Both keeps changes in either direction: a row passes with FC above upfold or
                // below dnfold.
                exp = $"([{sample}_FC] > {upfold.ToString(CultureInfo.InvariantCulture)}OR[{sample}_FC] < {dnfold.ToString(CultureInfo.InvariantCulture)})";
            }
            else if (foldType == FoldType.Up)
            {
                // Numbers are written with the invariant culture, so 1.5 never turns into 1,5 in
                // the expression text under a comma-decimal locale.
                exp = $"([{sample}_FC] > {upfold.ToString(CultureInfo.InvariantCulture)})";
            }
            else if (foldType == FoldType.Dn)
            {
                exp = $"([{sample}_FC] < {dnfold.ToString(CultureInfo.InvariantCulture)})";
            }
            exp += " AND ";
            // The parenthesis opened here closes after the external term, so the OR binds only the
            // two intensity tests and not the fold clause.
            exp += $"([{controlName}_Avg_Raw_Log2] > {raw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += " OR ";
            exp += "[" + externalName + $"_Avg_Raw_Log2] > {raw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += ")";

            // A NaN pValue leaves out the p-value clause, so fold and intensity alone decide.
            if (!float.IsNaN(pValue))
                exp += $" AND [{sample}_PV] < {pValue.ToString(CultureInfo.InvariantCulture)}";

            return exp;
        }

        /// <summary>
        /// Returns only the GO membership test in parentheses; a null or empty go yields "()".
        /// </summary>
        string IReportGOGraph.GetTotalExpression(string go = "")
        {
            string goExp = "";

            if (!String.IsNullOrEmpty(go))
            {
                // Selects rows whose column named by go holds the literal 'O'.
                goExp += "[" + go + "] = 'O'";
            }

            return $"({goExp})";
        }

        /// <summary>
        /// Up filter for one sample, optionally restricted to a GO column. The sentinel defaults
        /// let a caller override any single threshold: float.MinValue for p1 or p2 means the
        /// report's current UPFoldchange or NormalizedRC.
        /// </summary>
        string IReportGOGraph.GetUpExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go ="")
        {
            string exp = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);


            // Example: p1 left at float.MinValue uses UPFoldchange, while p1 = 3 writes [S_FC] >
            // 3. float.MinValue itself can therefore never act as a real threshold.
            float newFold = float.MinValue == p1 ? UPFoldchange : p1;
            float newRaw_log2 = float.MinValue == p2 ? this.NormalizedRC : p2;
            float newPValue = float.IsNaN(p3) ? this.pValue : p3;

            // The GO test comes first and is joined with AND, so it only narrows the fold and
            // intensity clauses.
            if (!String.IsNullOrEmpty(go))
            {
                exp += "["+go + "] = 'O'";
                exp += " AND ";
            }

            exp += $"([{sample}_FC] > {newFold.ToString(CultureInfo.InvariantCulture)})";
            exp += " AND ";
            exp += $"([{controlName}_Avg_Raw_Log2] > {newRaw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += " OR ";
            exp += "[" + externalName + $"_Avg_Raw_Log2] > {newRaw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += ")";

            // A NaN p3 falls back to the report's current pValue.
            if (!float.IsNaN(newPValue))
                exp += $" AND [{sample}_PV] < {newPValue.ToString(CultureInfo.InvariantCulture)}";

            // The outer parentheses make the whole filter a single operand, unlike the Venn
            // builders, which return it bare.
            return $"({exp})";
        }

        /// <summary>
        /// Same structure as the up filter, but the fold default is DNFoldchange and the test is
        /// less-than.
        /// </summary>
        string IReportGOGraph.GetDnExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go="")
        {
            string exp = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);

            float newFold = float.MinValue == p1 ? DNFoldchange : p1;
            float newRaw_log2 = float.MinValue == p2 ? this.NormalizedRC : p2;
            float newPValue = float.IsNaN(p3) ? this.pValue : p3;

            if (!String.IsNullOrEmpty(go))
            {
                exp += "[" + go + "] = 'O'";
                exp += " AND ";
            }

            // Example: p1 = 0.5 keeps rows whose linear FC is under 0.5.
            exp += $"([{sample}_FC] < {newFold.ToString(CultureInfo.InvariantCulture)})";

            exp += " AND ";
            exp += $"([{controlName}_Avg_Raw_Log2] > {newRaw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += " OR ";
            exp += "[" + externalName + $"_Avg_Raw_Log2] > {newRaw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += ")";
            // A NaN p3 is first replaced by this.pValue; only if that is NaN too is the p-value
            // clause left out.
            if (!float.IsNaN(newPValue))
                exp += $" AND [{sample}_PV] < {newPValue.ToString(CultureInfo.InvariantCulture)}";

            return $"({exp})";
        }

        /// <summary>
        /// Venn up filter: tests the log2 fold column rather than the linear one, and takes every
        /// threshold from the arguments with no report defaults.
        /// </summary>
        string IReportVennController_1.GetUpExpression(string sample, float fvlog2, float raw_log2, float pValue)
        {
            string exp = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);

            // fvlog2 = 1 corresponds to a linear twofold change, since log2(2) = 1.
            exp = $"([{sample}_FC_Log2] > {fvlog2.ToString(CultureInfo.InvariantCulture)})";
            exp += " AND ";
            exp += $"([{controlName}_Avg_Raw_Log2] > {raw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += " OR ";
            exp += "[" + externalName + $"_Avg_Raw_Log2] > {raw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += ")";

            if (!float.IsNaN(pValue))
                exp += $" AND [{sample}_PV] < {pValue.ToString(CultureInfo.InvariantCulture)}";

            return exp;
        }

        /// <summary>
        /// Venn down filter; fvlog2 = -1 keeps rows whose linear change is below one half.
        /// </summary>
        string IReportVennController_1.GetDnExpression(string sample, float fvlog2, float raw_log2, float pValue)
        {
            string exp = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);

            exp = $"([{sample}_FC_Log2] < {fvlog2.ToString(CultureInfo.InvariantCulture)})";
            exp += " AND ";
            exp += $"([{controlName}_Avg_Raw_Log2] > {raw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += " OR ";
            exp += "[" + externalName + $"_Avg_Raw_Log2] > {raw_log2.ToString(CultureInfo.InvariantCulture)}";

            exp += ")";
            if (!float.IsNaN(pValue))
                exp += $" AND [{sample}_PV] < {pValue.ToString(CultureInfo.InvariantCulture)}";
            return exp;
        }


        /// <summary>
        /// A new dictionary is built on each read. Chart1 is titled averaged raw log2, matching the
        /// values GetExpressionValue returns; Chart2 matches the log2 folds from GetFoldchange.
        /// </summary>
        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();

                dic.Add("Chart1", "Average of Raw (log2)");
                dic.Add("Chart2", "Fold Change (log2)");

                return dic;
            }
        }


        /// <summary>
        /// Returns the log2 FC of the row whose Systematic value equals key, one value per
        /// compared sample in compareList order, joined by commas (for example "2.5,0.4"). An empty
        /// string means no row matched.
        /// </summary>
        string IReportGeneGraph.GetFoldchange(string key)
        {

            string syst;

            // int.MinValue marks not found; a match always sets it to 0 or higher, which the check
            // below relies on.
            int rowIndex = int.MinValue;

            for (int i = 0; i < table.Rows.Count; i++)
            {
                // as string turns a DBNull or non-string cell into null, which never equals a
                // non-null key.
                syst = table.Rows[i][this.PrimaryKey] as string;

                if (syst == key)
                {
                    rowIndex = i;
                    // Stops at the first match, so later rows with the same key are never read.
                    break;
                }
            }

            if (rowIndex >= 0)
            {
                DataRow dr = table.Rows[rowIndex];

                List<float> foldList = new List<float>();

                foreach (string sample in this.compareList)
                {
                    // Unboxing needs the cell to hold a double; a DBNull or any other type throws
                    // InvalidCastException.
                    double fold = (double)dr[sample + "_FC_Log2"];

                    foldList.Add((float)fold);
                }

                // Invariant culture keeps '.' as the decimal mark, so a value like 2.5 cannot be
                // mistaken for two comma-separated items.
                return string.Join(",", foldList.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns name|value pairs of averaged raw log2 for the row matching key. Each control and
        /// external prefix of the compared samples appears once. Returns an empty string when no
        /// row matches.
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
               
                foreach(string sample in this.compareList)
                {
                    string controlName = this.GetControlName(sample);
                    string externalName = this.GetExternalName(sample);

                    colPrefixs.Add(controlName);
                    colPrefixs.Add(externalName);
                }

                // Example: two samples sharing control C with externals E1 and E2 give C, E1, C,
                // E2, reduced to C, E1, E2 so C is reported once.
                colPrefixs = colPrefixs.Distinct().ToList();

                List<string> expList = new List<string>();

                foreach (string sample in colPrefixs)
                {
                    // Reads the averaged column, the same one the filter builders compare with the
                    // raw log2 cutoff.
                    double rawLog2 = (double)dr[sample + "_Avg_Raw_Log2"];
                    // The pipe separates name and value so commas stay free as the pair delimiter,
                    // giving for example "C|8.2,E1|7.9".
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
