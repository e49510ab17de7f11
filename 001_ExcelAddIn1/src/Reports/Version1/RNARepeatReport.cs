/*
 * Provides the repeat-experiment variant of a Version1 report. It supplies the UI option lists and
 * defaults, builds DataTable.Select filter strings for GO graphs, Venn diagrams and significance
 * filtering, and reads one gene's values for the gene graph. Every read-count test passes if
 * either the sample's control group or its external group has an average normalized read count
 * (log2) above the threshold. A p-value clause on the sample's _PV column is added whenever the
 * threshold is not NaN. Numbers are written with the invariant culture so the filters parse the
 * same under any locale.
 */
using ExcelAddIn1.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace ExcelAddIn1.Reports.Version1
{
    public partial class RNARepeatReport : Report, IReportInfo, IReportController, IReportGOGraph, IReportGeneGraph, IReportVennController_1, IReportVennController, IReportUpdater
    {
        String IReportInfo.FC_Title_Values
        {
            get { return "Fold change"; }
        }

        String IReportInfo.B_Controller_Title
        {
            get { return "Average of Normalized RC (log2)"; }
        }

        String IReportInfo.C_Controller_Title
        {
            get { return "p-value"; }
        }

        String[] IReportInfo.FC_Values
        {
            get { return new string[] { "1.3", "1.5", "2", "3", "4" }; }
        }

        /// <summary>
        /// This index points into FC_Values, so 2 selects the "2" entry.
        /// </summary>
        int IReportInfo.Default_FC_Index
        {
            get { return 2; }
        }

        String[] IReportInfo.NRC_Values
        {
            get { return new string[] { "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10" }; }
        }

        /// <summary>
        /// Index 5 selects "1" from NRC_Values.
        /// </summary>
        int IReportInfo.Default_NRC_Index
        {
            get { return 5; }
        }

        String[] IReportInfo.PV_Values
        {
            get { return new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" }; }
        }

        /// <summary>
        /// Index 3 selects "0.01" from PV_Values; index 0 would select "-".
        /// </summary>
        int IReportInfo.Default_PV_Index
        {
            get { return 3; }
        }

        /// <summary>
        /// Builds a DataTable.Select filter string. The filter keeps a gene if its fold change
        /// passes, either its control or its external sample averages more than normalizedRC log2
        /// reads, and its p-value passes when one is given. Floats are concatenated with the
        /// invariant culture's formatting.
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType)
        {
            string expression = string.Empty;

            string control = GetControlName(sample);
            string external = GetExternalName(sample);

            // With FoldType.Both a gene passes if either fold test holds. A foldType that matches
            // none of the three branches adds no fold clause, and the expression then begins with
            // " AND (".
            if (foldType == FoldType.Both)
            {
                expression += "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + "OR[" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Up)
            {
                expression += "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Dn)
            {
                expression += "([" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }

            expression += " AND (";
            expression += "[" + control + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + external + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            if (!float.IsNaN(pValue))
            {
                expression += " AND [" + sample + "_PV" + "] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }

            return "(" + expression + ")";
        }

        String IReportInfo.GeneGraphTitle
        {
            get { return "Selected Gene Plot (ID input)"; }
        }

        string IReportGOGraph.GetTotalExpression(string go = "")
        {
            string condition = "";

            // An empty or null go gives "()". Otherwise the result tests that the QuickGO column
            // holds "O", the mark AddGeneGroupWithQuickGo writes for member genes.
            if (!String.IsNullOrEmpty(go))
            {
                condition += "[" + go + "] = 'O'";
            }

            return "(" + condition + ")";
        }

        string IReportGOGraph.GetUpExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go = "")
        {
            string condition = string.Empty;

            string control = GetControlName(sample);
            string external = GetExternalName(sample);

            // float.MinValue and NaN mean "not given", and each falls back to the report's current
            // threshold. For sample S1, p1 = float.MinValue with UPFoldchange 2 yields "[S1_FC] >
            // 2".
            float upFoldchange = (float.MinValue == p1) ? UPFoldchange : p1;
            float normalizedRC = (float.MinValue == p2) ? NormalizedRC : p2;
            // pv can still be NaN when the report's own pValue is NaN, and then the p-value clause
            // is left out.
            float pv = (float.IsNaN(p3)) ? pValue : p3;

            // The GO test comes first and is joined with AND, so only genes in that group are
            // counted.
            if (!String.IsNullOrEmpty(go))
            { 
                condition += "[" + go + "] = 'O'";
                condition += " AND ";
            }

            condition += "[" + sample + "_FC] > " + upFoldchange.ToString(CultureInfo.InvariantCulture);
            condition += " AND (";
            condition += "[" + control + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            condition += " OR ";
            condition += "[" + external + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            condition += ")";

            if (false == float.IsNaN(pv))
            {
                condition += " AND [" + sample + "_PV] < " + pv.ToString(CultureInfo.InvariantCulture);
            }

            // The outer parentheses let callers AND this condition with others without changing
            // precedence.
            return "(" + condition + ")";
        }

        string IReportGOGraph.GetDnExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go = "")
        {
            string condition = string.Empty;

            string control = GetControlName(sample);
            string external = GetExternalName(sample);

            // Uses the same fallbacks as GetUpExpression, but the fold test is _FC below
            // DNFoldchange, which selects down-regulated genes.
            float dnFoldchange = (float.MinValue == p1) ? DNFoldchange : p1;
            float normalizedRC = (float.MinValue == p2) ? NormalizedRC : p2;
            float pv = (float.IsNaN(p3)) ? pValue : p3;

            if (!String.IsNullOrEmpty(go))
            {
                condition += "[" + go + "] = 'O'";
                condition += " AND ";
            }

            condition += "[" + sample + "_FC] < " + dnFoldchange.ToString(CultureInfo.InvariantCulture);
            condition += " AND (";
            condition += "[" + control + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            condition += " OR ";
            condition += "[" + external + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            condition += ")";

            if (false == float.IsNaN(pv))
            {
                condition += " AND [" + sample + "_PV] < " + pv.ToString(CultureInfo.InvariantCulture);
            }

            return "(" + condition + ")";
        }

        /// <summary>
        /// This Venn variant compares the log2 fold-change column instead of _FC. It takes every
        /// threshold as passed, with no fallback, and returns the condition without outer
        /// parentheses.
        /// </summary>
        string IReportVennController_1.GetUpExpression(string sample, float fvlog2, float normalizedRC, float pValue)
        {
            string condition = string.Empty;

            string control = GetControlName(sample);
            string external = GetExternalName(sample);

            condition  = "[" + sample + "_FC_Log2] > " + fvlog2.ToString(CultureInfo.InvariantCulture);
            condition += "AND (";
            condition += "[" + control + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            condition += " OR ";
            condition += "[" + external + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            condition += ")";

            // A NaN pValue drops the p-value clause.
            if (false == float.IsNaN(pValue))
            {
                condition += " AND [" + sample + "_PV" + "] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }

            return condition;
        }

        /// <summary>
        /// Mirrors the Venn up expression: a gene passes when _FC_Log2 is below fvlog2, with the
        /// same read-count and optional p-value tests.
        /// </summary>
        string IReportVennController_1.GetDnExpression(string sample, float fvlog2, float normalizedRC, float pValue)
        {
            string condition = string.Empty;

            string control = GetControlName(sample);
            string external = GetExternalName(sample);

            condition  = "[" + sample + "_FC_Log2] < " + fvlog2.ToString(CultureInfo.InvariantCulture);
            condition += "AND (";
            condition += "[" + control + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            condition += " OR ";
            condition += "[" + external + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            condition += ")";

            if (false == float.IsNaN(pValue))
            {
                condition += " AND [" + sample + "_PV" + "] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }

            return condition;
        }

        bool IReportUpdater.IsUpdateable()
        {
            return true;
        }

        bool IReportUpdater.UpdateReport()
        {
            // Each call builds a new updater and returns its Make result as the success flag.
            RNARepeatReportUpdater updater = new RNARepeatReportUpdater(this);
            return updater.Make();
        }
        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                // A new dictionary is built on every read. Chart1 is titled for averaged read
                // counts and Chart2 for the log2 fold change.
                Dictionary<string, string> axisY = new Dictionary<string, string>();
                axisY.Add("Chart1", "Average of Normalized RC (log2)");
                axisY.Add("Chart2", "Fold Change (log2)");
                return axisY;
            }
        }

        string IReportGeneGraph.GetFoldchange(string key)
        {
            string rowKey;
            int queryResultIndex = int.MinValue;
            // Scans linearly for the first row whose primary-key cell equals key. A non-string
            // cell reads as null and never matches a non-null key.
            for (int i = 0; i < this.table.Rows.Count; i++)
            {
                rowKey = this.table.Rows[i][this.PrimaryKey] as string;
                if (rowKey == key)
                {
                    queryResultIndex = i;
                    break;
                }
            }

            // queryResultIndex starts at int.MinValue, so a key with no matching row falls through
            // to the empty-string result.
            if (queryResultIndex >= 0)
            {
                DataRow resultRow = table.Rows[queryResultIndex];
                List<float> list = new List<float>();
                foreach (var sample in compareList)
                {
                    // Unboxing to double requires every _FC_Log2 cell to hold a double. A DBNull
                    // cell throws InvalidCastException.
                    double foldChangeLog2 = (double)resultRow[sample + "_FC_Log2"];
                    list.Add((float)foldChangeLog2);
                }
                // Values follow compareList order and pass through float first. For two samples at
                // 1.5 and -0.25 the result is "1.5,-0.25".
                return string.Join(",", list.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
            }

            return string.Empty;
        }

        string IReportGeneGraph.GetExpressionValue(string key)
        {
            string rowKey;
            int queryResultIndex = int.MinValue;
            for (int i = 0; i < this.table.Rows.Count; i++)
            {
                rowKey = this.table.Rows[i][this.PrimaryKey] as string;
                if (rowKey == key)
                {
                    queryResultIndex = i;
                    break;
                }
            }

            if (queryResultIndex >= 0)
            {
                DataRow resultRow = table.Rows[queryResultIndex];

                // Each compared sample contributes its control and external group names, and
                // Distinct keeps first occurrences. If S1 maps to C and X and S2 maps to C and Y,
                // the list is C, X, Y.
                List<string> sampleSet = new List<string>();
                foreach (var sample in compareList)
                {
                    var control = GetControlName(sample);
                    var external = GetExternalName(sample);
                    sampleSet.Add(control);
                    sampleSet.Add(external);
                }
                sampleSet = sampleSet.Distinct().ToList();

                List<string> list = new List<string>();
                foreach (var sampleName in sampleSet)
                {
                    // As with the fold-change cast, this unboxing needs a double in every
                    // _Avg_NRC_Log2 cell. The output pairs read like "C|5.5,X|6.25".
                    double avgNrcLog2 = (double)resultRow[sampleName + "_Avg_NRC_Log2"];
                    list.Add(sampleName + "|" + avgNrcLog2.ToString(CultureInfo.InvariantCulture));
                }
                return string.Join(",", list.ToArray());
            }

            return string.Empty;
        }

        string IReportGeneGraph.ErrorMessage
        {
            get
            {
                // The message embeds the primary-key column name in brackets.
                return "[" + this.PrimaryKey + "] 값을 사용해야 합니다.";
            }
        }

        public RNARepeatReport(ReportInfo ri) : base(ri) {
            // PrimaryKey is the column that the gene lookups and the base Update read keys from.
            PrimaryKey = "Gene Symbol";
        }
    }
}
