/*
 * Describes a report keyed by probe set ID whose expression test reads each group's _NData_Log2
 * value instead of an average. It supplies the option lists and defaults for the fold-change,
 * normalized log2 and p-value controls, and builds filter strings from chosen thresholds. The
 * fold-based builders take group names from GetControlName and GetExternalName and combine the
 * fold test with either group's _NData_Log2 above a cutoff; none of them adds a _PV clause.
 * GetTotalExpression and the GO and Venn builders return their clauses without outer parentheses,
 * and the gene-graph members read one row found by the primary key.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;


namespace ExcelAddIn1.Reports.Version2 {
    /// <summary>
    /// The state read below, such as table, compareList and the threshold members, is inherited
    /// from Report. Most members are explicit interface implementations.
    /// </summary>
    public class MA_AffymetrixSingleReport : Report,
                                          IReportInfo,
                                          IReportController,
                                          IReportGOGraph,
                                          IReportGeneGraph,
                                          IReportVennController_2,
                                          IReportVennController_1,
                                          IReportVennController
    {
        public MA_AffymetrixSingleReport(ReportInfo ri) : base(ri) {
            // GetFoldchange and GetExpressionValue compare the key with this column, so it must be
            // set before they run.
            PrimaryKey = "Probe Set ID";
        }

        #region ** Interface IReportInfo
        string IReportInfo.FC_Title_Values {
            get {
                return "Fold change";
            }
        }

        /// <summary>
        /// The default index below points into this array by position.
        /// </summary>
        string[] IReportInfo.FC_Values {
            get {
                return new string[] {
                    "1.3", "1.5", "2", "3", "4"
                };
            }
        }

        /// <summary>
        /// Index 2 selects "2" as the initial fold change.
        /// </summary>
        int IReportInfo.Default_FC_Index {
            get {
                return 2;
            }
        }

        /// <summary>
        /// The title names a single normalized log2 value, matching the _NData_Log2 columns the
        /// filters test.
        /// </summary>
        string IReportInfo.B_Controller_Title {
            get {
                return "Normalized data (log2)";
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
        /// Index 5 into NRC_Values selects "1".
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
        /// Index 0 selects "-", the first PV_Values entry, as the initial p-value choice.
        /// </summary>
        int IReportInfo.Default_PV_Index {
            get {
                return 0;
            }
        }

        string IReportInfo.GeneGraphTitle {
            get {
                return "Selected Gene Plot (Probe Set ID)";
            }
        }
        #endregion

        #region * Family IReportController
        /// <summary>
        /// Builds the fold term according to foldType, then the either-group _NData_Log2 test, and
        /// wraps both in parentheses; pValue plays no part in the result. Example: sample S, Dn,
        /// dnfold 0.5 and normalizedRC 1 give (([S_FC] &lt; 0.5) AND ([c_NData_Log2] &gt; 1 OR
        /// [e_NData_Log2] &gt; 1)), where c and e are the control and sample names.
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType = FoldType.Both) {
            string viewTableExpression = string.Empty;
            string control = GetControlName(sample);
            string external = GetExternalName(sample);

            //Fold
            if (foldType == FoldType.Both) {
                // The invariant culture keeps a period as the decimal mark whatever the user's
                // locale, so a threshold such as 1.3 is written the same everywhere.
                viewTableExpression += "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + "OR[" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Up) {
                viewTableExpression += "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Dn) {
                viewTableExpression += "([" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            //Normalized RC
            viewTableExpression += " AND (";
            // A row passes when either the control or the sample group is above normalizedRC, so a
            // gene expressed in only one group still qualifies.
            viewTableExpression += "[" + control + "_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            viewTableExpression += " OR ";
            viewTableExpression += "[" + external + "_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            viewTableExpression += ")";
            return "(" + viewTableExpression + ")";
        }
        #endregion

        #region * Family IReportGOGraph
        /// <summary>
        /// Nothing here wraps the test in parentheses, so a null or empty go returns an empty
        /// string.
        /// </summary>
        string IReportGOGraph.GetTotalExpression(string go = "") {
            string expression = "";

            if(!string.IsNullOrEmpty(go)) {
                expression += "[" + go + "] = 'O'";
            }
            return expression;
        }

        /// <summary>
        /// The local function reads p1 and p2 at the moment it runs, so the defaults assigned below
        /// reach it. float.MinValue stands for "not given" and is replaced by UPFoldchange or
        /// NormalizedRC.
        /// </summary>
        string IReportGOGraph.GetUpExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go = "") {
            string GetAppendExpressions() {
                string expression = string.Empty;
                string control = GetControlName(sample);
                string external = GetExternalName(sample);

                //GO-Term Filter
                if (!string.IsNullOrEmpty(go)) {
                    // The joining AND is added only with the GO test, so without one the result
                    // begins with the fold clause.
                    expression += "[" + go + "] = 'O'";
                    expression += " AND ";
                }
                //Fold
                expression += "[" + sample + "_FC] > " + p1.ToString(CultureInfo.InvariantCulture);
                //Raw-Log2
                expression += " AND (";
                expression += "[" + control + "_NData_Log2] > " + p2.ToString(CultureInfo.InvariantCulture);
                expression += " OR ";
                expression += "[" + external + "_NData_Log2] > " + p2.ToString(CultureInfo.InvariantCulture);
                expression += ")";

                return expression;
            }

            // Example: p1 omitted, UPFoldchange 2, sample S and no go give a result that starts
            // [S_FC] > 2 AND (, with no surrounding parentheses.
            p1 = float.MinValue == p1 ? UPFoldchange : p1;
            p2 = float.MinValue == p2 ? NormalizedRC : p2;

            return GetAppendExpressions();
        }

        /// <summary>
        /// This mirrors GetUpExpression with the fold test reversed to below p1.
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
                expression += "[" + sample + "_FC] < " + p1.ToString(CultureInfo.InvariantCulture);
                //Raw-Log2
                expression += " AND (";
                expression += "[" + control + "_NData_Log2] > " + p2.ToString(CultureInfo.InvariantCulture);
                expression += " OR ";
                expression += "[" + external + "_NData_Log2] > " + p2.ToString(CultureInfo.InvariantCulture);
                expression += ")";

                return expression;
            }

            // DNFoldchange is the fold default here; p2 falls back to NormalizedRC as in
            // GetUpExpression.
            p1 = float.MinValue == p1 ? DNFoldchange : p1;
            p2 = float.MinValue == p2 ? NormalizedRC : p2;

            return GetAppendExpressions();
        }

        /// <summary>
        /// Compares the log2 fold change with fvlog2, so 1 keeps rows whose _FC_Log2 exceeds 1. No
        /// defaults are applied, and there are no outer parentheses.
        /// </summary>
        string IReportVennController_1.GetUpExpression(string sample, float fvlog2, float normalizedRC, float pValue) {
            var expression = string.Empty;
            var control = GetControlName(sample);
            var external = GetExternalName(sample);

            expression = "[" + sample + "_FC_Log2] > " + fvlog2.ToString(CultureInfo.InvariantCulture);
            //Normalized RC Log2
            expression += "AND (";
            expression += "[" + control + "_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + external + "_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            return expression;
        }

        /// <summary>
        /// fvlog2 is an upper bound here, so a negative value such as -1 keeps rows whose _FC_Log2
        /// is below -1.
        /// </summary>
        string IReportVennController_1.GetDnExpression(string sample, float fvlog2, float normalizedRC, float pValue) {
            var expression = string.Empty;
            var control = GetControlName(sample);
            var external = GetExternalName(sample);

            expression = "[" + sample + "_FC_Log2] < " + fvlog2.ToString(CultureInfo.InvariantCulture);
            //Normalized RC Log2
            expression += "AND (";
            expression += "[" + control + "_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + external + "_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            return expression;
        }
        #endregion

        #region * Family IReportGeneGraph
        /// <summary>
        /// A fresh dictionary is built on every read. Chart1 takes the normalized log2 title and
        /// Chart2 the log2 fold-change title.
        /// </summary>
        Dictionary<string, string> IReportGeneGraph.AxisYTitle {
            get {
                var dic = new Dictionary<string, string>();
                dic.Add("Chart1", "Normailzed Data (log2)");
                dic.Add("Chart2", "Fold Change (log2)");
                return dic;
            }
        }

        /// <summary>
        /// Returns the log2 fold changes in compareList order, joined by commas as
        /// invariant-culture numbers, or an empty string when no row carries key.
        /// </summary>
        string IReportGeneGraph.GetFoldchange(string key) {
            // int.MinValue marks "not found". Only the first matching row is used.
            var index = int.MinValue;
            for (int i = 0; i < table.Rows.Count; i++) {
                // A cell that is not a string becomes null through the as cast and never equals a
                // non-null key.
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
                // The unboxing cast requires a double in the cell; any other type, DBNull
                // included, throws InvalidCastException.
                var fold = ((double)row[item + "_FC_Log2"]);
                list.Add((float)fold);
            }
            // Example: two compared samples with 1.5 and -0.25 give "1.5,-0.25".
            return string.Join(",", list.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Finds the row like GetFoldchange and returns one name|value entry per distinct group,
        /// for example "WT|7.25,KO|8.5". It returns an empty string for a missing key.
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
            // Each compared sample adds both of its group names, so a control shared by several
            // samples repeats until Distinct removes it.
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
            // Each distinct group contributes exactly one entry, so no column is read twice.
            foreach (var nameItem in nameList) {
                var nDataLog2 = ((double)row[nameItem + "_NData_Log2"]);    //float 도 변환할 수 있다.
                // The invariant culture keeps a period as the decimal mark, so the comma stays
                // usable as the separator between entries.
                list.Add(nameItem + "|" + nDataLog2.ToString(CultureInfo.InvariantCulture));
            }
            return string.Join(",", list.ToArray());
        }

        string IReportGeneGraph.ErrorMessage {
            get {
                // The message names the primary key column in brackets as the value the user must
                // use.
                return "[" + PrimaryKey + "] 값을 사용해야 합니다.";
            }
        }
        #endregion
    }
}
