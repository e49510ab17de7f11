/*
 * Provides the single-replicate variant of the Version1 report. It supplies UI option lists and
 * defaults, builds DataTable.Select filters for significance, GO graphs and Venn diagrams, and
 * reads per-gene values for the gene graph. Read-count tests use each group's own _NRC_Log2 column
 * and pass if either the control group or the external group exceeds the threshold. None of the
 * filters built here contain a p-value clause, whatever p-value is passed in. Numbers are written
 * with the invariant culture so the filter text does not depend on locale.
 */
using ExcelAddIn1.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace ExcelAddIn1.Reports.Version1
{
    public partial class RNASingleReport : Report, IReportInfo, IReportController, IReportGOGraph, IReportGeneGraph, IReportVennController_1, IReportVennController, IReportUpdater
    {
        String IReportInfo.FC_Title_Values
        {
            get { return "Fold change"; }
        }

        String IReportInfo.B_Controller_Title
        {
            get { return "Normalized RC (log2)"; }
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
        /// Index 2 selects "2" from FC_Values.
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
        /// Index 0 selects "-", the first PV_Values entry.
        /// </summary>
        int IReportInfo.Default_PV_Index
        {
            get { return 0; }
        }

        String IReportInfo.GeneGraphTitle
        {
            get { return "Selected Gene Plot (ID input)"; }
        }
        public RNASingleReport(ReportInfo ri) : base(ri)
        {
            // PrimaryKey names the column used to match genes in the lookups below and in the base
            // Update.
            PrimaryKey = "Gene Symbol";
        }
        /// <summary>
        /// Produces the same text as the base Report version. The fold clause is ORed for
        /// FoldType.Both, and an unmatched foldType leaves the expression starting with " AND (".
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType = FoldType.Both)
        {
            string expression = string.Empty;

            string control = GetControlName(sample);
            string external = GetExternalName(sample);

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
            // For sample S1 with control C, external X and threshold 1, this part reads " AND
            // ([C_NRC_Log2] > 1 OR [X_NRC_Log2] > 1)".
            expression += "[" + control + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + external + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            return "(" + expression + ")";
        }

        string IReportGOGraph.GetTotalExpression(string go = "")
        {
            string condition = "";

            // The result is not wrapped in parentheses, and an empty or null go yields an empty
            // string.
            if (!String.IsNullOrEmpty(go))
            {
                condition += "[" + go + "] = 'O'";
            }

            return condition;
        }

        string IReportGOGraph.GetUpExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go = "")
        {
            string condition = string.Empty;

            string control = GetControlName(sample);
            string external = GetExternalName(sample);

            // float.MinValue means "not given" and falls back to the report's UPFoldchange or
            // NormalizedRC. For sample S1, p1 = float.MinValue with UPFoldchange 2 gives "[S1_FC]
            // > 2".
            float upFoldchange = (float.MinValue == p1) ? UPFoldchange : p1;
            float normalizedRC = (float.MinValue == p2) ? NormalizedRC : p2;

            // A GO name adds a membership test on that QuickGO column, ANDed in front of the fold
            // and read-count tests.
            if (!String.IsNullOrEmpty(go))
            {
                condition += "[" + go + "] = 'O'";
                condition += " AND ";
            }

            condition += "[" + sample + "_FC] > " + upFoldchange.ToString(CultureInfo.InvariantCulture);
            condition += " AND (";
            condition += "[" + control + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            condition += " OR ";
            condition += "[" + external + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            condition += ")";

            // Returned without outer parentheses, so a caller that combines it with OR terms must
            // add its own.
            return condition;
        }

        string IReportGOGraph.GetDnExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go = "")
        {
            string condition = string.Empty;

            string control = GetControlName(sample);
            string external = GetExternalName(sample);

            // Uses the same fallback as GetUpExpression, with the fold test below DNFoldchange to
            // pick down-regulated genes.
            float dnFoldchange = (float.MinValue == p1) ? DNFoldchange : p1;
            float normalizedRC = (float.MinValue == p2) ? NormalizedRC : p2;

            if (!String.IsNullOrEmpty(go))
            {
                condition += "[" + go + "] = 'O'";
                condition += " AND ";
            }

            condition += "[" + sample + "_FC] < " + dnFoldchange.ToString(CultureInfo.InvariantCulture);
            condition += " AND (";
            condition += "[" + control + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            condition += " OR ";
            condition += "[" + external + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            condition += ")";

            return condition;
        }

        /// <summary>
        /// This Venn variant tests the _FC_Log2 column against fvlog2 and uses the thresholds
        /// exactly as passed, without fallbacks.
        /// </summary>
        string IReportVennController_1.GetUpExpression(string sample, float fvlog2, float normalizedRC, float pValue)
        {
            string condition = string.Empty;

            string control = GetControlName(sample);
            string external = GetExternalName(sample);

            condition  = "[" + sample + "_FC_Log2] > " + fvlog2.ToString(CultureInfo.InvariantCulture);
            condition += "AND (";
            condition += "[" + control + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            condition += " OR ";
            condition += "[" + external + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            condition += ")";

            return condition;
        }

        string IReportVennController_1.GetDnExpression(string sample, float fvlog2, float normalizedRC, float pValue)
        {
            string condition = string.Empty;

            string control = GetControlName(sample);
            string external = GetExternalName(sample);

            // Down mirror: a gene passes when _FC_Log2 is below fvlog2 and either group's
            // _NRC_Log2 exceeds normalizedRC.
            condition  = "[" + sample + "_FC_Log2] < " + fvlog2.ToString(CultureInfo.InvariantCulture);
            condition += "AND (";
            condition += "[" + control + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            condition += " OR ";
            condition += "[" + external + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            condition += ")";

            return condition;
        }

        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                // Built fresh on each read. Chart1 is titled for per-group read counts and Chart2
                // for the log2 fold change.
                Dictionary<string, string> axisY = new Dictionary<string, string>();
                axisY.Add("Chart1", "Normalized RC (log2)");
                axisY.Add("Chart2", "Fold Change (log2)");
                return axisY;
            }
        }

        /// <summary>
        /// The first row matching key wins, and an empty string means not found. _FC_Log2 cells
        /// must hold doubles, or the unboxing cast throws.
        /// </summary>
        string IReportGeneGraph.GetFoldchange(string key)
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
                List<float> list = new List<float>();
                foreach (var sample in compareList)
                {
                    double foldChangeLog2 = (double)resultRow[sample + "_FC_Log2"];
                    list.Add((float)foldChangeLog2);
                }
                // Values follow compareList order and pass through float, so samples at 1.5 and
                // -0.25 give "1.5,-0.25".
                return string.Join(",", list.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
            }

            return string.Empty;
        }

        string IReportGeneGraph.GetExpressionValue(string key)
        {
            string rowKey;
            int queryResultIndex = int.MinValue;
            // Scans linearly. A primary-key cell that is not a string reads as null and cannot
            // equal a non-null key.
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

                // Gathers the control and external group of every compared sample. Distinct keeps
                // first-seen order, so S1 (C, X) and S2 (C, Y) give C, X, Y.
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
                    // The unboxing cast needs a double in each _NRC_Log2 cell. The output pairs
                    // read like "C|5.5,X|6.25".
                    double nrcLog2 = (double)resultRow[sampleName + "_NRC_Log2"];
                    list.Add(sampleName + "|" + nrcLog2.ToString(CultureInfo.InvariantCulture));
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

        bool IReportUpdater.IsUpdateable()
        {
            return true;
        }

        bool IReportUpdater.UpdateReport()
        {
            // Each call builds a new RNASingleReportUpdater and returns its Make result as the
            // success flag.
            RNASingleReportUpdater updater = new RNASingleReportUpdater(this);
            return updater.Make();
        }
    }
}
