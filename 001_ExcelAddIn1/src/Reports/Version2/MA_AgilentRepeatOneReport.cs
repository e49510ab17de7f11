/*
 * Describes a report keyed by the Systematic column whose expression test reads each group's
 * _Avg_Raw_Log2 value. It provides the option lists and defaults for the fold-change, raw log2 and
 * p-value controls, and turns chosen thresholds into filter strings. The fold-based builders name
 * the control and sample groups through GetControlName and GetExternalName, combine the sample's
 * fold test with either group's raw log2 above a cutoff, and add a _PV test when the p-value is
 * not NaN. GetSignificantExpression returns its clauses without outer parentheses, while the GO
 * and Venn builders wrap theirs. The gene-graph members read one row found by the primary key.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;


namespace ExcelAddIn1.Reports.Version2 {
    /// <summary>
    /// table, compareList, PrimaryKey and the threshold members used below are inherited from
    /// Report. Most members are explicit interface implementations, reachable only through the
    /// interface types.
    /// </summary>
    public class MA_AgilentRepeatOneReport : Report,
                                          IReportInfo,
                                          IReportController,
                                          IReportGOGraph,
                                          IReportGeneGraph,
                                          IReportVennController_2,
                                          IReportVennController_1,
                                          IReportVennController
    {
        public MA_AgilentRepeatOneReport(ReportInfo ri) : base(ri) {
            // GetFoldchange and GetExpressionValue look rows up by this column, so key values
            // passed to them must be Systematic values.
            PrimaryKey = "Systematic";
        }

        #region ** Interface IReportInfo
        string IReportInfo.FC_Title_Values {
            get {
                return "Fold change";
            }
        }

        string[] IReportInfo.FC_Values {
            get {
                return new string[] {
                    "1.3", "1.5", "2", "3", "4"
                };
            }
        }

        /// <summary>
        /// Index 2 into FC_Values selects "2" as the initial fold change.
        /// </summary>
        int IReportInfo.Default_FC_Index {
            get {
                return 2;
            }
        }

        /// <summary>
        /// This title labels the raw log2 cutoff that the filters compare with the _Avg_Raw_Log2
        /// columns.
        /// </summary>
        string IReportInfo.B_Controller_Title {
            get {
                return "Raw (log2)";
            }
        }

        string[] IReportInfo.NRC_Values {
            get {
                return new string[] {
                    "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10"
                };
            }
        }

        /// <summary>
        /// Index 5 into NRC_Values selects "1" as the initial raw log2 cutoff.
        /// </summary>
        int IReportInfo.Default_NRC_Index {
            get {
                return 5;
            }
        }

        string IReportInfo.C_Controller_Title {
            get {
                return "p-value";
            }
        }

        string[] IReportInfo.PV_Values {
            get {
                return new string[] {
                    "-", "0.001", "0.005", "0.01", "0.05", "0.1"
                };
            }
        }

        /// <summary>
        /// Index 3 into PV_Values selects "0.01" as the initial p-value.
        /// </summary>
        int IReportInfo.Default_PV_Index {
            get {
                return 3;
            }
        }

        /// <summary>
        /// The title names Systematic, the same column the gene-graph lookups use as their key.
        /// </summary>
        string IReportInfo.GeneGraphTitle {
            get {
                return "Selected Gene Plot (Systematic)";
            }
        }
        #endregion

        #region * Family IReportController
        /// <summary>
        /// raw_log2 fills the slot that other reports use for normalized expression. Example:
        /// sample S, Up, upfold 2, raw_log2 1 and pValue 0.05 give ([S_FC] &gt; 2) AND
        /// ([c_Avg_Raw_Log2] &gt; 1 OR [e_Avg_Raw_Log2] &gt; 1) AND [S_PV] &lt; 0.05, with no outer
        /// parentheses.
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float raw_log2, float pValue, FoldType foldType) {
            var expression = string.Empty;
            var control = GetControlName(sample);
            var external = GetExternalName(sample);

            //Fold
            if (foldType == FoldType.Both) {
                // The fold term is assigned rather than appended because it is the first clause.
                // The invariant culture keeps a period as the decimal mark.
                expression = "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + "OR[" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Up) {
                expression = "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Dn) {
                expression = "([" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            //Raw-Log2
            expression += " AND ";
            // Either the control or the sample group must have an average raw log2 above the
            // cutoff, so expression in one group is enough.
            expression += "([" + control + "_Avg_Raw_Log2] > " + raw_log2.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + external + "_Avg_Raw_Log2] > " + raw_log2.ToString(CultureInfo.InvariantCulture);
            expression += ")";
            //p-Value
            if (!float.IsNaN(pValue)) {
                // A NaN pValue leaves out the p-value clause, so the filter uses fold and raw log2
                // only.
                expression += " AND [" + sample + "_PV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }
            // A caller that joins this result with other clauses has to add its own parentheses.
            return expression;
        }
        #endregion

        #region * Family IReportGOGraph
        /// <summary>
        /// Keeps only rows whose GO column holds the letter O. A null or empty go puts nothing
        /// inside the parentheses.
        /// </summary>
        string IReportGOGraph.GetTotalExpression(string go = "") {
            string expression = "";

            if (!string.IsNullOrEmpty(go)) {
                expression += "[" + go + "] = 'O'";
            }
            return "(" + expression + ")";
        }

        /// <summary>
        /// Example: p1 omitted, UPFoldchange 2, sample S and go "G" give ([G] = 'O' AND ([S_FC]
        /// &gt; 2) AND (...)). Here p2 is the raw log2 cutoff.
        /// </summary>
        string IReportGOGraph.GetUpExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go = "") {
            // The local function reads p1, p2 and p3 when called, so the defaults are applied
            // before the call.
            string GetAppendExpressions() {
                string expression = string.Empty;
                string control = GetControlName(sample);
                string external = GetExternalName(sample);

                //GO-Term Filter
                if (!string.IsNullOrEmpty(go)) {
                    // The AND follows only the GO test, so without a GO column the expression
                    // begins with the fold clause.
                    expression += "[" + go + "] = 'O'";
                    expression += " AND ";
                }
                //Fold
                expression += "([" + sample + "_FC] > " + p1.ToString(CultureInfo.InvariantCulture) + ")";
                //Raw-Log2
                expression += " AND ";
                // This uses the same either-group rule as GetSignificantExpression, with p2 as the
                // cutoff.
                expression += "([" + control + "_Avg_Raw_Log2] > " + p2.ToString(CultureInfo.InvariantCulture);
                expression += " OR ";
                expression += "[" + external + "_Avg_Raw_Log2] > " + p2.ToString(CultureInfo.InvariantCulture);
                expression += ")";
                //p-Value
                if (!float.IsNaN(p3)) {
                    // p3 can still be NaN here only when the report's pValue is NaN, and then no
                    // p-value clause is added.
                    expression += " AND [" + sample + "_PV] < " + p3.ToString(CultureInfo.InvariantCulture);
                }
                return expression;
            }

            // Only float.MinValue is replaced in p1 and p2, and only NaN in p3.
            p1 = float.MinValue == p1 ? UPFoldchange : p1;
            // The report's NormalizedRC member is the default for the _Avg_Raw_Log2 cutoff.
            p2 = float.MinValue == p2 ? NormalizedRC : p2;
            p3 = float.IsNaN(p3) ? pValue : p3;

            return "(" + GetAppendExpressions() + ")";
        }

        /// <summary>
        /// This mirrors GetUpExpression with the fold test reversed to below p1. The local function
        /// reads the parameters only when it runs on the last line, after the defaults are set.
        /// </summary>
        string IReportGOGraph.GetDnExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go = "") {
            string GetAppendExpressions() {
                string expression = string.Empty;
                string control = GetControlName(sample);
                string external = GetExternalName(sample);

                //GO-Term Filter
                if (!string.IsNullOrEmpty(go)) {
                    expression += "[" + go + "] = 'O'";
                    expression += " AND ";
                }
                //Fold
                expression += "([" + sample + "_FC] < " + p1.ToString(CultureInfo.InvariantCulture) + ")";
                //Raw-Log2
                expression += " AND ";
                expression += "([" + control + "_Avg_Raw_Log2] > " + p2.ToString(CultureInfo.InvariantCulture);
                expression += " OR ";
                expression += "[" + external + "_Avg_Raw_Log2] > " + p2.ToString(CultureInfo.InvariantCulture);
                expression += ")";
                //p-Value
                if (!float.IsNaN(p3)) {
                    expression += " AND [" + sample + "_PV] < " + p3.ToString(CultureInfo.InvariantCulture);
                }
                return expression;
            }

            // DNFoldchange is the fold default here; p2 and p3 default as in GetUpExpression.
            p1 = float.MinValue == p1 ? DNFoldchange : p1;
            p2 = float.MinValue == p2 ? NormalizedRC : p2;
            p3 = float.IsNaN(p3) ? pValue : p3;

            return "(" + GetAppendExpressions() + ")";
        }

        /// <summary>
        /// Compares the log2 fold change with fvlog2, so 1 keeps rows whose _FC_Log2 exceeds 1. No
        /// defaults are applied; a NaN pValue drops the p-value clause.
        /// </summary>
        string IReportVennController_1.GetUpExpression(string sample, float fvlog2, float raw_log2, float pValue) {
            var expression = string.Empty;
            var control = GetControlName(sample);
            var external = GetExternalName(sample);

            expression = "([" + sample + "_FC_Log2] > " + fvlog2.ToString(CultureInfo.InvariantCulture) + ")";
            expression += " AND ";
            expression += "([" + control + "_Avg_Raw_Log2] > " + raw_log2.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + external + "_Avg_Raw_Log2] > " + raw_log2.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            //p-Value
            if (!float.IsNaN(pValue)) {
                expression += " AND [" + sample + "_PV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }

            // The outer parentheses keep the clauses together when this result is combined with
            // other expressions.
            return "(" + expression + ")";
        }

        /// <summary>
        /// fvlog2 is an upper bound here, so a negative value such as -1 keeps rows whose _FC_Log2
        /// is below -1.
        /// </summary>
        string IReportVennController_1.GetDnExpression(string sample, float fvlog2, float raw_log2, float pValue) {
            var expression = string.Empty;
            var control = GetControlName(sample);
            var external = GetExternalName(sample);

            expression = "([" + sample + "_FC_Log2] < " + fvlog2.ToString(CultureInfo.InvariantCulture) + ")";
            expression += " AND ";
            expression += "([" + control + "_Avg_Raw_Log2] > " + raw_log2.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + external + "_Avg_Raw_Log2] > " + raw_log2.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            //p-Value
            if (!float.IsNaN(pValue)) {
                expression += " AND [" + sample + "_PV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }

            return "(" + expression + ")";
        }
        #endregion

        #region * Family IReportGeneGraph
        /// <summary>
        /// A new dictionary is built on every read. Chart1 takes the average raw log2 title and
        /// Chart2 the log2 fold-change title.
        /// </summary>
        Dictionary<string, string> IReportGeneGraph.AxisYTitle {
            get {
                var dic = new Dictionary<string, string>();
                dic.Add("Chart1", "Average of Raw (log2)");
                dic.Add("Chart2", "Fold Change (log2)");
                return dic;
            }
        }

        /// <summary>
        /// Returns the log2 fold changes in compareList order, or an empty string if the key is
        /// absent.
        /// </summary>
        string IReportGeneGraph.GetFoldchange(string key) {
            // int.MinValue marks "not found". The scan stops at the first row whose Systematic
            // value equals key, so any later duplicates are ignored.
            var index = int.MinValue;
            for (int i = 0; i < table.Rows.Count; i++) {
                // The as cast turns a cell that is not a string into null, so that row never
                // matches a non-null key.
                var pk = table.Rows[i][PrimaryKey] as string;
                if (pk != key) {
                    continue;
                }

                index = i;
                break;
            }

            if (index < 0) {
                return string.Empty;
            }

            var row = table.Rows[index];
            var list = new List<float>();
            foreach (var item in compareList) {
                // The unboxing cast requires a double in the cell; a float, DBNull or other type
                // throws InvalidCastException.
                var fold = ((double)row[item + "_FC_Log2"]);
                list.Add((float)fold);
            }
            // Example: compared samples A and B holding 1.5 and -0.25 give "1.5,-0.25". An empty
            // compareList also gives an empty string.
            return string.Join(",", list.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Finds the row like GetFoldchange and returns one name|value entry per distinct group
        /// with its average raw log2, for example "WT|7.25,KO|8.5". It returns an empty string when
        /// the key is absent.
        /// </summary>
        string IReportGeneGraph.GetExpressionValue(string key) {
            var index = int.MinValue;
            for (int i = 0; i < table.Rows.Count; i++) {
                var pk = table.Rows[i][PrimaryKey] as string;
                if (pk != key) {
                    continue;
                }

                index = i;
                break;
            }

            if (index < 0) {
                return string.Empty;
            }

            var row = table.Rows[index];
            var nameList = new List<string>();
            var list = new List<string>();
            // Every compared sample adds its control and sample group names, so a shared control
            // repeats until Distinct removes it.
            foreach (var item in compareList) {
                var control = GetControlName(item);
                var external = GetExternalName(item);
                nameList.Add(control);            //ctrl, ctrl_1, ctrl_2
                nameList.Add(external);           //smp, smp_1, smp_2
            }
            //ctrl 2, 3 -->> 우리가 Affy는 WT를 3개로 up_FC를 할것이 아니고, '+'는 뒷부분만 제거했기 때문에
            //ctrl이 될 수 도 있고, ctrl_1일 수 도 있다.
            //예시 : 같은 ctrl인데 다음처럼 일 수 있다. ||  NK_WT_1
            //                                         ||  NK_WT_2
            //                                         ||  NK_WT_3
            nameList = nameList.Distinct().ToList();
            // Each distinct group is read once and yields one entry.
            foreach (var nameItem in nameList) {
                var rawLog2 = ((double)row[nameItem + "_Avg_Raw_Log2"]);    //float 도 변환할 수 있다.
                // The invariant culture keeps a period as the decimal mark, so the comma separates
                // only the entries.
                list.Add(nameItem + "|" + rawLog2.ToString(CultureInfo.InvariantCulture));
            }
            return string.Join(",", list.ToArray());
        }

        string IReportGeneGraph.ErrorMessage {
            get {
                // The message names the primary key column in brackets, here [Systematic], as the
                // value the user must use.
                return "[" + PrimaryKey + "] 값을 사용해야 합니다.";
            }
        }
        #endregion
    }    
}
