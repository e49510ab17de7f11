/*
 * Describes a report whose rows are keyed by probe set ID. It supplies the option lists and
 * default choices for the fold-change, averaged normalized log2 and p-value controls, and turns
 * chosen thresholds into filter strings over the report table's columns. Each fold-based filter
 * builder gets a control name and a sample group name from GetControlName and GetExternalName,
 * tests the sample's _FC or _FC_Log2 column, and requires either group's _Avg_NData_Log2 to exceed
 * a cutoff. It also adds a _PV test unless the p-value is NaN. The gene-graph members find one row
 * by the primary key set in the constructor and format its values as comma lists.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;


namespace ExcelAddIn1.Reports.Version2 {
    /// <summary>
    /// table, compareList, PrimaryKey, UPFoldchange, DNFoldchange, NormalizedRC and pValue are not
    /// declared here, so they are inherited from Report. Most members below are explicit interface
    /// implementations, so callers reach them only through an interface-typed reference.
    /// </summary>
    public class MA_AffymetrixRepeatReport : Report,
                                          IReportInfo,
                                          IReportController,
                                          IReportGOGraph,
                                          IReportGeneGraph,
                                          IReportVennController_2,
                                          IReportVennController_1,
                                          IReportVennController
    {
        public MA_AffymetrixRepeatReport(ReportInfo ri) : base(ri) {
            // GetFoldchange and GetExpressionValue match the key against this column, so it must
            // name a column of the table before either of them runs.
            PrimaryKey = "Probe Set ID";
        }

        #region ** Interface IReportInfo
        string IReportInfo.FC_Title_Values {
            get {
                return "Fold change";
            }
        }

        /// <summary>
        /// The controls offer these strings as they stand. The default index below points into this
        /// array, so reordering it changes which value is the default.
        /// </summary>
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

        string IReportInfo.B_Controller_Title {
            get {
                return "Average of Normalized data (log2)";
            }
        }

        /// <summary>
        /// These are cutoffs for the averaged normalized log2 test. A row passes when either
        /// group's average is above the chosen value.
        /// </summary>
        string[] IReportInfo.NRC_Values {
            get {
                return new string[] {
                    "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10"
                };
            }
        }

        /// <summary>
        /// Index 5 into NRC_Values selects "1" as the initial cutoff.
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

        string IReportInfo.GeneGraphTitle {
            get {
                return "Selected Gene Plot (Probe Set ID)";
            }
        }
        #endregion

        #region * Family IReportController
        /// <summary>
        /// Builds the filter from three parts. The fold term follows foldType: Both keeps rows
        /// above upfold or below dnfold, while Up and Dn keep one side. Then at least one group's
        /// averaged normalized log2 must exceed normalizedRC, and a non-NaN pValue adds an upper
        /// bound on _PV. Example: sample S, Up, upfold 2, normalizedRC 1 and pValue NaN give
        /// (([S_FC] &gt; 2) AND ([c_Avg_NData_Log2] &gt; 1 OR [e_Avg_NData_Log2] &gt; 1)), where c
        /// and e are the control and sample names.
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType = FoldType.Both) {
            string viewTableExpression = string.Empty;
            string control = GetControlName(sample);
            string external = GetExternalName(sample);

            //Fold
            if (foldType == FoldType.Both) {
                // The invariant culture always writes a period as the decimal mark. So 1.5 stays
                // 1.5 even under a culture that would write 1,5, and the number stays one token in
                // the filter.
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
            // The OR keeps a row when either the control or the sample group is expressed above
            // the cutoff. The parenthesis opened just before holds this OR inside the surrounding
            // AND.
            viewTableExpression += "[" + control + "_Avg_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            viewTableExpression += " OR ";
            viewTableExpression += "[" + external + "_Avg_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            viewTableExpression += ")";
            //p-Value
            if (!float.IsNaN(pValue)) {
                // A NaN pValue means no p-value cut. The clause is then left out entirely, and the
                // filter rests on fold and expression alone.
                viewTableExpression += " AND [" + sample + "_PV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }
            // The outer parentheses keep the whole filter as one unit when a caller joins it with
            // other AND or OR clauses.
            return "(" + viewTableExpression + ")";
        }
        #endregion

        #region * Family IReportGOGraph
        /// <summary>
        /// Keeps only rows whose GO column holds the letter O. With a null or empty go, nothing is
        /// placed inside the parentheses.
        /// </summary>
        string IReportGOGraph.GetTotalExpression(string go = "") {
            string expression = "";

            if (!string.IsNullOrEmpty(go)) {
                expression += "[" + go + "] = 'O'";
            }
            return "(" + expression + ")";
        }

        /// <summary>
        /// Defaults act as "not given" signals. float.MinValue in p1 or p2 and NaN in p3 are
        /// replaced by the report's UPFoldchange, NormalizedRC and pValue. Example: p1 omitted,
        /// UPFoldchange 2, sample S and go "G" give ([G] = 'O' AND [S_FC] &gt; 2 AND (...)).
        /// </summary>
        string IReportGOGraph.GetUpExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go = "") {
            // The local function reads p1, p2 and p3 when it is called, so the defaulting below
            // must come before the call.
            string GetAppendExpressions() {
                string expression = string.Empty;
                string control = GetControlName(sample);
                string external = GetExternalName(sample);

                //GO-Term Filter
                if (!string.IsNullOrEmpty(go)) {
                    // The trailing AND is added only together with the GO test, so without a GO
                    // column the expression starts directly with the fold test.
                    expression += "[" + go + "] = 'O'";
                    expression += " AND ";
                }
                //Fold
                expression += "[" + sample + "_FC] > " + p1.ToString(CultureInfo.InvariantCulture);
                //Raw-Log2
                expression += " AND (";
                // This applies the same either-group rule as GetSignificantExpression, with p2 as
                // the cutoff.
                expression += "[" + control + "_Avg_NData_Log2] > " + p2.ToString(CultureInfo.InvariantCulture);
                expression += " OR ";
                expression += "[" + external + "_Avg_NData_Log2] > " + p2.ToString(CultureInfo.InvariantCulture);
                expression += ")";
                //p-Value
                if (!float.IsNaN(p3)) {
                    // p3 is still NaN here only when the report's pValue is NaN too, and then no
                    // p-value clause is added.
                    expression += " AND [" + sample + "_PV] < " + p3.ToString(CultureInfo.InvariantCulture);
                }
                return expression;
            }

            // Because float.MinValue is the signal, a caller cannot pass it as a real threshold;
            // it is always replaced.
            p1 = float.MinValue == p1 ? UPFoldchange : p1;
            p2 = float.MinValue == p2 ? NormalizedRC : p2;
            p3 = float.IsNaN(p3) ? pValue : p3;

            return "(" + GetAppendExpressions() + ")";
        }

        /// <summary>
        /// This mirrors GetUpExpression with the fold test reversed to below p1. The local function
        /// also sees p1, p2 and p3 only when it runs on the last line, after the defaults are
        /// assigned.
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
                expression += "[" + control + "_Avg_NData_Log2] > " + p2.ToString(CultureInfo.InvariantCulture);
                expression += " OR ";
                expression += "[" + external + "_Avg_NData_Log2] > " + p2.ToString(CultureInfo.InvariantCulture);
                expression += ")";
                //p-Value
                if (!float.IsNaN(p3)) {
                    expression += " AND [" + sample + "_PV] < " + p3.ToString(CultureInfo.InvariantCulture);
                }
                return expression;
            }

            // DNFoldchange, not UPFoldchange, is the fold default here. p2 and p3 default as in
            // GetUpExpression.
            p1 = float.MinValue == p1 ? DNFoldchange : p1;
            p2 = float.MinValue == p2 ? NormalizedRC : p2;
            p3 = float.IsNaN(p3) ? pValue : p3;

            return "(" + GetAppendExpressions() + ")";
        }

        /// <summary>
        /// Tests the log2 fold change instead of the ratio column, so fvlog2 1 keeps rows whose
        /// _FC_Log2 is above 1. No defaults are applied, and the clauses come back without outer
        /// parentheses.
        /// </summary>
        string IReportVennController_1.GetUpExpression(string sample, float fvlog2, float normalizedRC, float pValue) {
            var expression = string.Empty;
            var control = GetControlName(sample);
            var external = GetExternalName(sample);

            expression = "[" + sample + "_FC_Log2] > " + fvlog2.ToString(CultureInfo.InvariantCulture);
            //Normalized RC Log2
            expression += "AND (";
            expression += "[" + control + "_Avg_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + external + "_Avg_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";
            //p-Value
            if (!float.IsNaN(pValue)) {
                expression += " AND [" + sample + "_PV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }

            return expression;
        }

        /// <summary>
        /// fvlog2 is an upper bound here, so selecting falling rows takes a negative value; for
        /// example, -1 keeps rows whose _FC_Log2 is below -1.
        /// </summary>
        string IReportVennController_1.GetDnExpression(string sample, float fvlog2, float normalizedRC, float pValue) {
            var expression = string.Empty;
            var control = GetControlName(sample);
            var external = GetExternalName(sample);

            expression = "[" + sample + "_FC_Log2] < " + fvlog2.ToString(CultureInfo.InvariantCulture);
            //Normalized RC Log2
            expression += "AND (";
            expression += "[" + control + "_Avg_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + external + "_Avg_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";
            //p-Value
            if (!float.IsNaN(pValue)) {
                expression += " AND [" + sample + "_PV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }
            
            return expression;
        }
        #endregion

        #region * Family IReportGeneGraph
        /// <summary>
        /// A new dictionary is built on every read, so changes a caller makes to it are not kept.
        /// Chart1 gets the expression title and Chart2 the log2 fold-change title.
        /// </summary>
        Dictionary<string, string> IReportGeneGraph.AxisYTitle {
            get {
                var dic = new Dictionary<string, string>();
                dic.Add("Chart1", "Average of Normalized Data (log2)");
                dic.Add("Chart2", "Fold Change (log2)");
                return dic;
            }
        }

        /// <summary>
        /// Returns the log2 fold changes of every compared sample, in compareList order, as a
        /// comma list. It returns an empty string when no row has this key.
        /// </summary>
        string IReportGeneGraph.GetFoldchange(string key) {
            // int.MinValue marks "not found". The scan stops at the first row whose key column
            // equals key, so any later row with the same key is never read.
            var index = int.MinValue;
            for (int i = 0; i < table.Rows.Count; i++) {
                // The as cast yields null for a cell that is not a string, so such rows never
                // match a non-null key.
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
                // The unboxing cast needs the cell to hold exactly a double. A float, DBNull or
                // any other type throws InvalidCastException.
                var fold = ((double)row[item + "_FC_Log2"]);
                list.Add((float)fold);
            }
            // Example: compareList A, B holding 1.5 and -0.25 gives "1.5,-0.25". An empty
            // compareList gives an empty string, the same result as a missing key.
            return string.Join(",", list.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Finds the row the same way GetFoldchange does. It returns name|value pairs, one for each
        /// control or sample group named by compareList, each with that group's averaged normalized
        /// log2, for example "WT|7.25,KO|8.5".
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
            // After Distinct, a control shared by several compared samples is listed and read only
            // once.
            foreach (var nameItem in nameList) {
                // The cell must hold a double. The value is formatted with the invariant culture.
                var avgNDataLog2 = ((double)row[nameItem + "_Avg_NData_Log2"]);    //float 도 변환할 수 있다.
                list.Add(nameItem + "|" + avgNDataLog2.ToString(CultureInfo.InvariantCulture));
            }
            return string.Join(",", list.ToArray());            
        }

        string IReportGeneGraph.ErrorMessage {
            get {
                // The message names the primary key column in brackets, here [Probe Set ID], as
                // the value the user has to supply.
                return "[" + PrimaryKey + "] 값을 사용해야 합니다.";
            }
        }
        #endregion
    }
}
