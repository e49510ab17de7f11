/*
 * Filters and reads a table keyed by "Probe Set ID" whose per-sample columns carry the suffixes
 * _RHO, _PV and _AdjPV. Each selection method builds a DataTable.Select filter string from
 * thresholds written in invariant culture, collects the key of each matching row, and may
 * intersect that list with a gene group's members. Thresholds come either from the report's own
 * properties (UPFoldchange, NormalizedRC, pValue) or from an options Hashtable passed by the
 * caller. The gene-graph methods look up one row by key and return comma-joined values per
 * compared sample, in compareList order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Data;


namespace ExcelAddIn1.Reports.Version3
{
    /// <summary>
    /// In the shared interfaces, the _RHO value fills the fold-change slot, _PV the
    /// normalized-read-count slot and _AdjPV the p-value slot.
    /// </summary>
    public class MA_AffymetrixExtra : Report, IReportInfo, IReportController, IReportGOGraph
                                             , IReportGeneGraph
                                             , IReportVennController_3
                                             , IReportVennController
    {
        public MA_AffymetrixExtra(ReportInfo ri) : base(ri)
        {
            // Every lookup below reads this column to turn a matching row into its key.
            PrimaryKey = "Probe Set ID";
        }

        /// <summary>
        /// Appends a suffix to name, chosen by type, and the normalized suffixes gain "_Avg" for
        /// the three repeat analysis types. For example, "S1" with NormalizedRC_Log2 under
        /// AnalysisType.Repeat gives "S1_Avg_NData_Log2". Any type not handled here gives an empty
        /// string.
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
                {
                    return name + "_Avg_NData";
                }
                else
                {
                    return name + "_NData";
                }
            }
            else if (type == HEADERTYPE.NormalizedRC_Log2)
            {
                if (ri.AnalysisType == AnalysisType.Repeat || ri.AnalysisType == AnalysisType.Repeat_One || ri.AnalysisType == AnalysisType.Repeat_Two)
                {
                    return name + "_Avg_NData_Log2";
                }
                else
                {
                    return name + "_NData_Log2";
                }
            }
            else if (type == HEADERTYPE.pValue)
            {
                return name + "_PV";
            }
            else
                return "";
        }

        string IReportInfo.FC_Title_Values { get { return "RHO"; } }
        /// <summary>
        /// These are the threshold choices for RHO, and Default_FC_Index 0 selects "0".
        /// </summary>
        string[] IReportInfo.FC_Values { get { return new string[] { "0", "0.1", "0.2", "0.3", "0.4", "0.5", "0.6", "0.7", "0.8", "0.9", "1.0" }; } }
        int IReportInfo.Default_FC_Index { get { return 0; } }

        string IReportInfo.B_Controller_Title { get { return "p-value"; } }
        /// <summary>
        /// These are the choices for the control titled "p-value", where Default_NRC_Index 3
        /// selects "0.01". The PV array backs "adj p-value", where index 4 selects "0.05".
        /// </summary>
        string[] IReportInfo.NRC_Values { get { return new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" }; } }
        int IReportInfo.Default_NRC_Index { get { return 3; } }
        string IReportInfo.C_Controller_Title { get { return "adj p-value"; } }
        string[] IReportInfo.PV_Values { get { return new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" }; } }
        int IReportInfo.Default_PV_Index { get { return 4; } }

        string IReportInfo.GeneGraphTitle { get { return "Selected Gene Plot (Probe Set ID)"; } }

        /// <summary>
        /// The up bound is Foldchange itself and the down bound is its negation, so a Foldchange of
        /// 0.3 gives 0.3 and -0.3.
        /// </summary>
        public override float UPFoldchange
        {
            get
            {
                return Foldchange;
            }
        }

        public override float DNFoldchange
        {
            get
            {
                return -Foldchange;
            }
        }

        #region Report Control Graph 표현을 위한 Expression.
        /// <summary>
        /// Builds the filter for one sample: first the RHO clause chosen by foldType, then the
        /// optional bounds, where a NaN threshold drops its clause. The normalizedRC parameter
        /// bounds the _PV column and pValue bounds _AdjPV. For sample "S1" with upfold 0.3, dnfold
        /// -0.3, normalizedRC 0.01, pValue NaN and FoldType.Both, the result is "(([S1_RHO] &gt;
        /// 0.3OR[S1_RHO] &lt; -0.3) AND [S1_PV] &lt; 0.01)".
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType = FoldType.Both)
        {
            string expression = string.Empty;
            if (foldType == FoldType.Both)
            {
                expression += "([" + sample + "_RHO] > " + upfold.ToString(CultureInfo.InvariantCulture) + "OR[" + sample + "_RHO] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Up)
            {
                expression += "([" + sample + "_RHO] > " + upfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Dn)
            {
                expression += "([" + sample + "_RHO] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }

            if (!float.IsNaN(normalizedRC))
            {
                expression += " AND [" + sample + "_PV] < " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            }

            if (!float.IsNaN(pValue))
            {
                expression += " AND [" + sample + "_AdjPV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }
            return "(" + expression + ")";
        }

        /// <summary>
        /// The expression-based GO methods throw NotSupportedException, so only the list-returning
        /// methods below give GO results here.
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
        /// Ignores options and takes its thresholds from the report's properties. Rows with RHO
        /// above UPFoldchange that also pass the optional _PV and _AdjPV bounds are collected by
        /// key. Intersect then keeps only keys in the go group, drops duplicates and keeps the
        /// order of the table match.
        /// </summary>
        List<string> IReportGOGraph.GetUpWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string expression = string.Empty;

            var up = UPFoldchange;
            var nrc = NormalizedRC;
            var pv = pValue;

            expression += "[" + sample + "_RHO] > " + up.ToString(CultureInfo.InvariantCulture);

            if (!float.IsNaN(nrc))
            {
                expression += " AND [" + sample + "_PV] < " + nrc.ToString(CultureInfo.InvariantCulture);
            }

            if (!float.IsNaN(pv))
            {
                expression += " AND [" + sample + "_AdjPV] < " + pv.ToString(CultureInfo.InvariantCulture);
            }

            List<string> list = new List<string>();
            string value;
            DataRow[] rows = table.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                // A key cell that is not a string yields null, and that null is still added to the
                // list.
                value = rows[i][PrimaryKey] as string;
                list.Add(value);
            }

            list = list.Intersect( GetGeneListWithGeneGroup(go)).ToList();

            return list;
        }

        /// <summary>
        /// Mirrors the up list for the lower side, with the same optional bounds and the same
        /// intersection with the go group.
        /// </summary>
        List<string> IReportGOGraph.GetDnWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string expression = string.Empty;

            // DNFoldchange is negative here, so the comparison selects RHO below -Foldchange.
            var dn = DNFoldchange;
            var nrc = NormalizedRC;
            var pv = pValue;

            expression += "[" + sample + "_RHO] < " + dn.ToString(CultureInfo.InvariantCulture);

            if (!float.IsNaN(nrc))
            {
                expression += " AND [" + sample + "_PV] < " + nrc.ToString(CultureInfo.InvariantCulture);
            }

            if (!float.IsNaN(pv))
            {
                expression += " AND [" + sample + "_AdjPV] < " + pv.ToString(CultureInfo.InvariantCulture);
            }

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
        /// Reads all three thresholds from options, so each must be present as a boxed float;
        /// unboxing null or another type throws. The "FoldChange(Log2)" value bounds _RHO,
        /// "ReadCount(Log2)" bounds _PV and "pValue" bounds _AdjPV, and NaN drops either of the
        /// last two clauses. An empty ids list skips the gene-group intersection, so every matching
        /// key is returned.
        /// </summary>
        List<string> IReportVennController_3.GetUp(string sample, List<string> ids, FilterType type, Hashtable options)
        {
            string expression = string.Empty;

            var up = (float)options["FoldChange(Log2)"];
            var nrc = (float)options["ReadCount(Log2)"];
            var pValue = (float)options["pValue"];

            expression += "[" + sample + "_RHO] > " + up.ToString(CultureInfo.InvariantCulture);

            if (!float.IsNaN(nrc))
            {
                expression += " AND [" + sample + "_PV] < " + nrc.ToString(CultureInfo.InvariantCulture);
            }

            if (!float.IsNaN(pValue))
            {
                expression += " AND [" + sample + "_AdjPV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }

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

        /// <summary>
        /// Same as GetUp, but keeps rows whose RHO is below the "FoldChange(Log2)" value used as
        /// given, with no negation. A lower bound of -0.3 must therefore arrive as -0.3.
        /// </summary>
        List<string> IReportVennController_3.GetDn(string sample, List<string> ids, FilterType type, Hashtable options)
        {
            string expression = string.Empty;

            var dn = (float)options["FoldChange(Log2)"];
            var nrc = (float)options["ReadCount(Log2)"];
            var pValue = (float)options["pValue"];

            expression += "[" + sample + "_RHO] < " + dn.ToString(CultureInfo.InvariantCulture);

            if (!float.IsNaN(nrc))
            {
                expression += " AND [" + sample + "_PV] < " + nrc.ToString(CultureInfo.InvariantCulture);
            }

            if (!float.IsNaN(pValue))
            {
                expression += " AND [" + sample + "_AdjPV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }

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
        /// A new dictionary mapping chart names to axis titles is built on each read.
        /// </summary>
        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("Chart1", "p-value");
                dic.Add("Chart2", "RHO");
                return dic;
            }
        }

        /// <summary>
        /// Scans rows in order for the first one whose key equals key. If none matches, index stays
        /// Int32.MinValue and the result is an empty string. Otherwise it returns each compared
        /// sample's RHO in compareList order, for example "0.42,-0.1" for two samples.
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
                    // The cast needs a double in the cell, and DBNull or any other type throws
                    // InvalidCastException.
                    var rho = (double)row[s + "_RHO"];
                    dataList.Add((float)rho);
                }
                return string.Join(",", dataList.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Finds the row the same way as GetFoldchange, then pairs each compared sample with its
        /// _PV value as "name|value", for example "S1|0.01,S2|0.2". Distinct lists a repeated
        /// sample name once, in first-seen order.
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
                List<string> header = compareList.Distinct().ToList();
                List<string> dataList = new List<string>();
                foreach (var h in header)
                {
                    var pv = (double)row[h + "_PV"];
                    dataList.Add(h + "|" + pv.ToString(CultureInfo.InvariantCulture));
                }
                return string.Join(",", dataList.ToArray());
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// The message is built around the bracketed primary-key column name, here [Probe Set ID].
        /// </summary>
        string IReportGeneGraph.ErrorMessage { get { return "[" + PrimaryKey + "] 값을 사용해야 합니다."; } }
    }
}
