/*
 * Filters and reads a table keyed by "ID" whose per-sample columns hold fold changes (_FC,
 * _FC_Log2) and log2 normalized values (_NRC_Log2) for the control and external names that
 * GetControlName and GetExternalName return for a sample. Each selection method builds a
 * DataTable.Select filter with invariant-culture numbers. A row matches when the fold condition
 * holds and at least one of the two normalized values exceeds the threshold. Matching rows are
 * reduced to their keys and then intersected with a gene group when one is given. The gene-graph
 * members return comma-joined per-sample values for one key, and the updater members report that
 * updating is not available.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Data;

namespace ExcelAddIn1.Reports.Version4
{
    /// <summary>
    /// Fold change fills the first control slot, the log2 normalized value the second and p-value
    /// the third.
    /// </summary>
    public class RNASingle : Report, IReportInfo, IReportController, IReportGOGraph
                          , IReportGeneGraph
                          , IReportVennController_3
                          , IReportVennController
                          , IReportUpdater
    {
        public RNASingle(ReportInfo ri) : base(ri)
        {
            PrimaryKey = "ID";
        }
        string IReportInfo.FC_Title_Values { get { return "Fold change"; } }
        string IReportInfo.B_Controller_Title { get { return "Normalized Data (log2)"; } }
        string IReportInfo.C_Controller_Title { get { return "p-value"; } }

        /// <summary>
        /// The default indexes pick "2" from the fold choices, "1" from the normalized choices and
        /// "-" from the p-value choices.
        /// </summary>
        string[] IReportInfo.FC_Values { get { return new string[] { "1.3", "1.5", "2", "3", "4" }; } }
        int IReportInfo.Default_FC_Index { get { return 2; } }

        string[] IReportInfo.NRC_Values { get { return new string[] { "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10" }; } }
        int IReportInfo.Default_NRC_Index { get { return 5; } }
        string[] IReportInfo.PV_Values { get { return new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" }; } }
        int IReportInfo.Default_PV_Index { get { return 0; } }

        string IReportInfo.GeneGraphTitle { get { return "Selected Gene Plot (ID input)"; } }
        #region 리포트 테입별 분석 결과 Expression.
        /// <summary>
        /// Builds the same fold and normalized clauses as the base Report but leaves out the
        /// trailing [sample_FC] &lt;&gt; 0 condition. The normalized clause is always added, with
        /// no NaN check. For sample "S" with control "C", external "E", upfold 2, normalizedRC 1
        /// and FoldType.Up, the result is "(([S_FC] &gt; 2) AND ([C_NRC_Log2] &gt; 1 OR
        /// [E_NRC_Log2] &gt; 1))".
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType = FoldType.Both)
        {
            string expression = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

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
            expression += "[" + controlName + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            return "(" + expression + ")"; 
        }

        /// <summary>
        /// The expression-based GO queries throw NotSupportedException, so GO results come from the
        /// list methods below.
        /// </summary>
        string IReportGOGraph.GetTotalExpression(string go)
        {
            throw new NotSupportedException();
        }

        string IReportGOGraph.GetUpExpression(string sample, float p1, float p2, float p3, string go)
        {
            throw new NotSupportedException();
        }

        string IReportGOGraph.GetDnExpression(string sample, float p1, float p2, float p3, string go)
        {
            throw new NotSupportedException();
        }

        List<string> IReportGOGraph.GetTotalWithGeneSymbol(string go)
        {
            return GetGeneListWithGeneGroup(go);
        }

        /// <summary>
        /// Ignores options and applies the report's UPFoldchange and NormalizedRC to the linear _FC
        /// column. It excludes rows whose _FC is 0, then keeps only keys that also belong to the go
        /// group, and Intersect removes duplicate keys.
        /// </summary>
        List<string> IReportGOGraph.GetUpWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string expression = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            var up = UPFoldchange;
            var nrc = NormalizedRC;
            expression += "[" + sample + "_FC] > " + up.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + controlName + "_NRC_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_NRC_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";

            List<string> list = new List<string>();
            string value;
            DataRow[] rows = table.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                // A key cell that is not a string adds null.
                value = rows[i][PrimaryKey] as string;
                list.Add(value);
            }

            list = list.Intersect(GetGeneListWithGeneGroup(go)).ToList();

            return list;
        }

        /// <summary>
        /// Same as the up list but keeps _FC below DNFoldchange, and the &lt;&gt; 0 clause still
        /// excludes zero fold changes.
        /// </summary>
        List<string> IReportGOGraph.GetDnWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string expression = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            var dn = DNFoldchange;
            var nrc = NormalizedRC;
            expression += "[" + sample + "_FC] < " + dn.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + controlName + "_NRC_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_NRC_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";

            List<string> list = new List<string>();
            string value;
            DataRow[] rows = table.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                value = rows[i][PrimaryKey] as string;
                list.Add(value);
            }

            list = list.Intersect(GetGeneListWithGeneGroup(go)).ToList();

            return list;
        }

        /// <summary>
        /// Unlike the GO lists, the thresholds come from options and bound the _FC_Log2 column,
        /// while the zero test stays on _FC. Both "FoldChange(Log2)" and "ReadCount(Log2)" must be
        /// boxed floats, since a missing key or another type throws when unboxed. With up 1 and nrc
        /// 2, a row passes when its _FC_Log2 exceeds 1, either normalized value exceeds 2, and _FC
        /// is nonzero. An empty ids list skips the gene-group step.
        /// </summary>
        List<string> IReportVennController_3.GetUp(string sample, List<string> ids, FilterType type, Hashtable options)
        {
            string expression = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            var up = (float)options["FoldChange(Log2)"];
            var nrc = (float)options["ReadCount(Log2)"];
            expression += "[" + sample + "_FC_Log2] > " + up.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + controlName + "_NRC_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_NRC_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";

            List<string> list = new List<string>();
            string value;
            DataRow[] rows = table.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                value = rows[i][PrimaryKey] as string;
                list.Add(value);
            }

            if (ids.Count > 0)
            {
                list = list.Intersect(GetGeneListWithSelectGeneGroup(ids, type)).ToList();
            }

            return list;
        }

        List<string> IReportVennController_3.GetDn(string sample, List<string> ids, FilterType type, Hashtable options)
        {
            string expression = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            // The lower bound is the "FoldChange(Log2)" value used as given, not negated.
            var dn = (float)options["FoldChange(Log2)"];
            var nrc = (float)options["ReadCount(Log2)"];
            expression += "[" + sample + "_FC_Log2] < " + dn.ToString(CultureInfo.InvariantCulture);
            expression += "AND (";
            expression += "[" + controlName + "_NRC_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_NRC_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";


            List<string> list = new List<string>();
            string value;
            DataRow[] rows = table.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                value = rows[i][PrimaryKey] as string;
                list.Add(value);
            }

            if (ids.Count > 0)
            {
                list = list.Intersect(GetGeneListWithSelectGeneGroup(ids, type)).ToList();
            }

            return list;
        }
        #endregion
        /// <summary>
        /// A fresh dictionary mapping chart names to axis titles is built on each read.
        /// </summary>
        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("Chart1", "Normalized Data (log2)");
                dic.Add("Chart2", "Fold Change (log2)");
                return dic;
            }
        }

        /// <summary>
        /// Scans linearly for the first row whose key equals key. With no match, index stays
        /// Int32.MinValue and the result is empty. A match returns each compared sample's _FC_Log2
        /// in compareList order, joined by commas.
        /// </summary>
        string IReportGeneGraph.GetFoldchange(string key)
        {
            string value;
            int index = Int32.MinValue;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                value = table.Rows[i][PrimaryKey] as string;
                if (value == key)
                {
                    index = i;
                    break;
                }
            }
            if (index >= 0)
            {
                DataRow row = table.Rows[index];
                List<float> dataList = new List<float>();
                foreach (var s in compareList)
                {
                    // The cast requires the _FC_Log2 columns to hold doubles. Any other stored type
                    // or a DBNull throws InvalidCastException.
                    var fc = (double)row[s + "_FC_Log2"];
                    dataList.Add((float)fc);
                }
                return string.Join(",", dataList.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Finds the row the same way as GetFoldchange, then lists the log2 normalized value for
        /// each control and external name of the compared samples. Distinct drops repeats, so a
        /// control shared by two samples appears once, for example "C|5.1,E1|6.2,E2|4.8". The cast
        /// to double throws if a cell holds DBNull or another type.
        /// </summary>
        string IReportGeneGraph.GetExpressionValue(string key)
        {
            string value;
            int index = Int32.MinValue;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                value = table.Rows[i][PrimaryKey] as string;
                if (value == key)
                {
                    index = i;
                    break;
                }
            }
            if (index >= 0)
            {
                DataRow row = table.Rows[index];
                List<string> header = new List<string>();
                foreach (var s in compareList)
                {
                    string controlName = GetControlName(s);
                    string externalName = GetExternalName(s);
                    header.Add(controlName);
                    header.Add(externalName);
                }
                header = header.Distinct().ToList();

                List<string> dataList = new List<string>();
                foreach (var h in header)
                {
                    var nrc = (double)row[h + "_NRC_Log2"];
                    dataList.Add(h + "|" + nrc.ToString(CultureInfo.InvariantCulture));
                }
                return string.Join(",", dataList.ToArray());
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// The message is built around the bracketed key column name, here [ID].
        /// </summary>
        string IReportGeneGraph.ErrorMessage { get { return "[" + PrimaryKey + "] 값을 사용해야 합니다."; } }
        #region Report Update
        /// <summary>
        /// Both updater members return false and change nothing, so this report is never updated in
        /// place.
        /// </summary>
        bool IReportUpdater.IsUpdateable() { return false; }
        bool IReportUpdater.UpdateReport() { return false; }
        #endregion
    }
}
