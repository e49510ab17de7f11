/*
 * Builds DataTable filter expressions for a paired antibody microarray report and answers chart
 * lookups by probe ID. Each filter combines four parts: a fold-change threshold on a sample's _FC
 * or _FC_Log2 column, an intensity floor that either the control or the external sample's
 * _Avg_NData_Log2 must exceed, a guard against zero fold change and, unless the threshold is NaN,
 * a _PV ceiling. The GO-graph and Venn methods run that expression through table.Select, collect
 * the ID column of the matching rows and intersect the result with a gene-group list from the base
 * class. Thresholds come either from the report's current properties or from an options table
 * filled by the caller.
 */
using ExcelAddIn1.Reports;
using ExcelAddIn1.Reports.Version3;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace ExcelAddIn1.Reports.Version3
{
    /// <summary>
    /// MicroArray Antibody_Paired_Report 4.0
    /// </summary>
    public class MA_AntibodyRepeat : Report, IReportInfo, IReportController, IReportGOGraph, IReportVennController_3, IReportVennController, IReportGeneGraph
    {
        /// <summary>
        /// Every row lookup and every gene list in this class reads the "ID" column through
        /// PrimaryKey.
        /// </summary>
        public MA_AntibodyRepeat(ReportInfo ri) : base(ri)
        {
            this.PrimaryKey = "ID";
        }

        #region Report 공용 메서드
        /// <summary>
        /// Maps a sample name and header type to a column name. For example, "S1" with
        /// NormalizedRC_Log2 gives "S1_Avg_NData_Log2" under a Repeat analysis and "S1_NData_Log2"
        /// under any other analysis type. Header types not handled here return an empty string. The
        /// filter methods below write the _Avg_NData_Log2 suffix directly instead of calling this
        /// method.
        /// </summary>
        public override string GetHeaderName(string name, HEADERTYPE type)
        {
            if (type == HEADERTYPE.Foldchange) return name + "_FC";
            if (type == HEADERTYPE.Foldchange_Log2) return name + "_FC_Log2";

            if (type == HEADERTYPE.NormalizedRC)
            {
                // The three Repeat analysis types share the averaged column names, and every other
                // type falls through to the plain _NData name.
                if (ri.AnalysisType == AnalysisType.Repeat || ri.AnalysisType == AnalysisType.Repeat_One || ri.AnalysisType == AnalysisType.Repeat_Two)
                {
                    return name + "_Avg_NData";
                }
                return name + "_NData";
            }
            if (type == HEADERTYPE.NormalizedRC_Log2)
            {
                
                // Same analysis-type test as above, applied to the log2 column.
                if (ri.AnalysisType == AnalysisType.Repeat || ri.AnalysisType == AnalysisType.Repeat_One || ri.AnalysisType == AnalysisType.Repeat_Two)
                {
                    return name + "_Avg_NData_Log2";
                }
                return name + "_NData_Log2";
            }
            if (type == HEADERTYPE.pValue) return name + "_PV";
            return "";
        }
        #endregion

        #region IReportInfo 멤버
        /// <summary>
        /// Each Default_*_Index is a zero-based position into its matching string array.
        /// </summary>
        string IReportInfo.FC_Title_Values { get { return "Fold change"; } }
        string[] IReportInfo.FC_Values { get { return new string[] { "1.3", "1.5", "2", "3", "4" }; } }
        /// <summary>
        /// Index 2 selects "2" from FC_Values.
        /// </summary>
        int IReportInfo.Default_FC_Index { get { return 2; } }

        string IReportInfo.B_Controller_Title { get { return "Average of Normalized Data (log2)"; } }
        string[] IReportInfo.NRC_Values { get { return new string[] { "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10" }; } }
        /// <summary>
        /// Index 5 selects "1" from NRC_Values, so the default intensity floor is a log2 value of
        /// 1.
        /// </summary>
        int IReportInfo.Default_NRC_Index { get { return 5; } }

        string IReportInfo.C_Controller_Title { get { return "p-value"; } }
        string[] IReportInfo.PV_Values { get { return new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" }; } }
        /// <summary>
        /// Index 4 selects "0.05" from PV_Values.
        /// </summary>
        int IReportInfo.Default_PV_Index { get { return 4; } }

        string IReportInfo.GeneGraphTitle { get { return "Selected Gene Plot (Probe Set ID)"; } }
        #endregion

        #region IReportController 멤버
        /// <summary>
        /// Returns the significance filter as one DataTable expression. With FoldType.Up, upfold 2,
        /// normalizedRC 1 and pValue 0.05 it yields (([S1_FC] &gt; 2) AND ([C_Avg_NData_Log2] &gt;
        /// 1 OR [E_Avg_NData_Log2] &gt; 1) AND [S1_PV] &lt; 0.05) AND [S1_FC] &lt;&gt; 0. Here C
        /// and E are the names that GetControlName and GetExternalName return for S1.
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType = FoldType.Both)
        {
            //컨트롤/시료 정보
            string exp = string.Empty;
            // The intensity clause tests both the control and the external sample, so a row passes
            // if either one is above the floor.
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            //기준값계산
            if (foldType == FoldType.Both)
            {
                // Numbers are formatted with the invariant culture, so the decimal separator is a
                // period whatever the user's locale. The DataTable expression parser reads numbers
                // in that form.
                exp += "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + "OR" + "[" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Up)
            {
                exp += "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Dn)
            {
                exp += "([" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }

            exp += " AND (";
            exp += "[" + controlName + "_Avg_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            exp += " OR ";
            exp += "[" + externalName + "_Avg_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            exp += ")";

            // A NaN threshold drops the p-value clause entirely, and rows are then filtered on
            // fold change and intensity only.
            if (!float.IsNaN(pValue))
            {
                exp += " AND [" + sample + "_PV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }

            // The outer parentheses keep the whole filter as one operand of the final AND, so rows
            // whose fold change is exactly 0 are excluded in every direction.
            return "(" + exp + ") AND [" + sample + "_FC] <> 0";
        }
        #endregion

        #region IReportGOGraph 멤버
        /// <summary>
        /// The three expression-string members of IReportGOGraph throw NotSupportedException, so
        /// for this report only the WithGeneSymbol members return results.
        /// </summary>
        string IReportGOGraph.GetTotalExpression(string go="")
        {
            throw new NotSupportedException();
        }

        string IReportGOGraph.GetUpExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go="")
        {
            throw new NotSupportedException();
        }

        string IReportGOGraph.GetDnExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go="")
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The total list is the base class's gene-group list for go, with no threshold applied.
        /// </summary>
        List<string> IReportGOGraph.GetTotalWithGeneSymbol(string go)
        {
            return GetGeneListWithGeneGroup(go);
        }

        /// <summary>
        /// Selects up-regulated IDs using the report's current UPFoldchange, NormalizedRC and
        /// pValue properties. Raw fold change is compared here, not its log2.
        /// </summary>
        List<string> IReportGOGraph.GetUpWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string exp = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            //기준값 계산
            float u = UPFoldchange;
            float c = NormalizedRC;
            float p = pValue;

            //대조군
            exp += "[" + sample + "_FC] > " + u.ToString(CultureInfo.InvariantCulture);
            exp += " AND (";
            exp += "[" + controlName + "_Avg_NData_Log2] > " + c.ToString(CultureInfo.InvariantCulture);
            exp += " OR ";
            exp += "[" + externalName + "_Avg_NData_Log2] > " + c.ToString(CultureInfo.InvariantCulture);
            exp += ") AND [" + sample + "_FC] <> 0";

            //PV 추가
            if (!float.IsNaN(p)) exp += " AND [" + sample + "_PV] < " + p.ToString(CultureInfo.InvariantCulture);

            List<string> list = new List<string>();
            // Select throws if a referenced column is absent from the table, for example when a
            // control name has no _Avg_NData_Log2 column.
            DataRow[] rows = this.table.Select(exp);

            // 각 row에 PrimaryKey를 리스트에 저장
            for (int i = 0; i < rows.Length; i++)
            {
                // A non-string ID cell becomes null through the as cast and is still added.
                string gene = rows[i][this.PrimaryKey] as string;
                list.Add(gene);
            }

            // gene group 필터링
            list = list.Intersect(GetGeneListWithGeneGroup(go)).ToList();

            // The list has passed through Intersect, which keeps the order of the selected rows
            // but drops duplicate IDs and any ID outside the gene group for go.
            return list;
        }

        /// <summary>
        /// Mirrors GetUpWithGeneSymbol, except that fold change must be below DNFoldchange rather
        /// than above UPFoldchange.
        /// </summary>
        List<string> IReportGOGraph.GetDnWithGeneSymbol(string sample, string go, Hashtable options)
        {
            //기본 exp
            string exp = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            //기준값 계산
            float d = DNFoldchange;
            float c = NormalizedRC;
            float p = pValue;

            //대조군
            exp += "[" + sample + "_FC] < " + d.ToString(CultureInfo.InvariantCulture);
            exp += " AND (";
            exp += "[" + controlName + "_Avg_NData_Log2] > " + c.ToString(CultureInfo.InvariantCulture);
            exp += " OR ";
            exp += "[" + externalName + "_Avg_NData_Log2] > " + c.ToString(CultureInfo.InvariantCulture);
            exp += ") AND [" + sample + "_FC] <> 0";

            //PV 추가
            if (!float.IsNaN(p)) exp += " AND [" + sample + "_PV] < " + p.ToString(CultureInfo.InvariantCulture);

            List<string> list = new List<string>();
            DataRow[] rows = this.table.Select(exp);

            // 각 row에 PrimaryKey를 리스트에 저장
            for (int i = 0; i < rows.Length; i++)
            {
                string gene = rows[i][this.PrimaryKey] as string;
                list.Add(gene);
            }

            // gene group 필터링
            list = list.Intersect(GetGeneListWithGeneGroup(go)).ToList();

            return list;
        }
        #endregion

        #region IReportVennController 멤버
        /// <summary>
        /// Venn variant that reads its thresholds from options and compares the log2 fold change.
        /// Each entry must hold a boxed float: a missing key yields null and the unboxing cast
        /// throws NullReferenceException, and a boxed double throws InvalidCastException. A pValue
        /// of NaN drops the p-value clause.
        /// </summary>
        List<string> IReportVennController_3.GetUp(string sample, List<string> ids, FilterType type, Hashtable options)
        {
            //기본 exp
            string exp = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            //기준값 계산
            float f = (float)options["FoldChange(Log2)"];
            // The "ReadCount(Log2)" entry is the floor applied to the control's and the external
            // sample's _Avg_NData_Log2 columns.
            float r = (float)options["ReadCount(Log2)"];
            float p = (float)options["pValue"];

            //대조군
            exp += "[" + sample + "_FC_Log2] > " + f.ToString(CultureInfo.InvariantCulture);
            exp += " AND (";
            exp += "[" + controlName + "_Avg_NData_Log2] > " + r.ToString(CultureInfo.InvariantCulture);
            exp += " OR ";
            exp += "[" + externalName + "_Avg_NData_Log2] > " + r.ToString(CultureInfo.InvariantCulture);
            exp += ") AND [" + sample + "_FC] <> 0";

            //PV 추가
            if (!float.IsNaN(p)) exp += " AND [" + sample + "_PV] < " + p.ToString(CultureInfo.InvariantCulture);

            List<string> list = new List<string>();
            DataRow[] rows = this.table.Select(exp);

            // 각 row에 PrimaryKey를 리스트에 저장
            for (int i = 0; i < rows.Length; i++)
            {
                string gene = rows[i][this.PrimaryKey] as string;
                list.Add(gene);
            }

            // gene group 필터링
            if (ids.Count > 0)
                list = list.Intersect(GetGeneListWithSelectGeneGroup(ids, type)).ToList(); // source data, to list

            // Gene-group filtering runs only when ids is non-empty. An empty ids list returns
            // every thresholded ID, duplicates included, and a null ids list throws at ids.Count.
            return list;

        }

        /// <summary>
        /// Same as GetUp, but keeps rows whose log2 fold change is below the same
        /// "FoldChange(Log2)" value. A value of -1 keeps rows under -1, while +1 would keep every
        /// row under 1, including up-regulated ones between 0 and 1.
        /// </summary>
        List<string> IReportVennController_3.GetDn(string sample, List<string> ids, FilterType type, Hashtable options)
        {
            //기본 exp
            string exp = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            //기준값 계산
            float f = (float)options["FoldChange(Log2)"];
            float r = (float)options["ReadCount(Log2)"];
            float p = (float)options["pValue"];

            //대조군
            exp += "[" + sample + "_FC_Log2] < " + f.ToString(CultureInfo.InvariantCulture);
            exp += " AND (";
            exp += "[" + controlName + "_Avg_NData_Log2] > " + r.ToString(CultureInfo.InvariantCulture);
            exp += " OR ";
            exp += "[" + externalName + "_Avg_NData_Log2] > " + r.ToString(CultureInfo.InvariantCulture);
            exp += ") AND [" + sample + "_FC] <> 0";

            //PV 추가
            if (!float.IsNaN(p)) exp += " AND [" + sample + "_PV] < " + p.ToString(CultureInfo.InvariantCulture);

            List<string> list = new List<string>();
            DataRow[] rows = this.table.Select(exp);

            // 각 row에 PrimaryKey를 리스트에 저장
            for (int i = 0; i < rows.Length; i++)
            {
                string gene = rows[i][this.PrimaryKey] as string;
                list.Add(gene);
            }

            // gene group 필터링
            if (ids.Count > 0)
                list = list.Intersect(GetGeneListWithSelectGeneGroup(ids, type)).ToList(); // source data, to list

            return list;
        }
        #endregion

        #region IReportGeneGraph - 차트 그리기
        /// <summary>
        /// A new dictionary is built on each get, so changes a caller makes to it do not persist.
        /// Chart1's title names the averaged log2 data read by GetExpressionValue, and Chart2's
        /// names the log2 fold changes read by GetFoldchange.
        /// </summary>
        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("Chart1", "Average of Normalized Data (log2)");
                dic.Add("Chart2", "Fold Change (log2)");
                return dic;
            }
        } // 차트 Y축 제목 지정

        /// <summary>
        /// Returns the log2 fold changes of one probe across compareList, joined by commas in
        /// compareList order, for example "2.5,0.4". Returns an empty string when no row has that
        /// ID.
        /// </summary>
        string IReportGeneGraph.GetFoldchange(string key)
        {
            // 리턴할 FoldChange 값
            string result = string.Empty;

            // 입력된 유전자 이름의 row 찾기
            // - DataTable에서 특정 조건과 일치하는 모든 DataRow를 찾길 원하면 DataTable.Select를 사용
            //   하지만 DataRow배열을 리턴하므로 매번 반환된 배열의 row 의 갯수를 확인해야 한다.
            // - DataTable에서 유니크(unique)한 결과를 리턴할 경우에는 DataTable.Rows.Find()를 사용
            //   입력된 key가 존재하니 존재하지 않든 오직 하나의 결과 row만 리턴한다.

            int rowIndex = int.MinValue;
            // Linear scan comparing each ID cell with key by ordinal string equality. The first
            // match wins, and rows with a non-string ID never match a non-null key.
            for (int i = 0; i < base.table.Rows.Count; i++)
            {
                string primary = base.table.Rows[i][this.PrimaryKey] as string;
                if (primary == key)
                {
                    rowIndex = i;
                    break;
                }
            }

            // rowIndex stays at int.MinValue when nothing matched, so the method returns the empty
            // string.
            if (rowIndex >= 0)
            {
                DataRow row = base.table.Rows[rowIndex];
                List<float> list = new List<float>();
                // One value per entry of compareList. An empty compareList yields an empty string
                // even when the ID exists.
                foreach (string item in this.compareList)
                {
                    // The unboxing cast requires each "_FC_Log2" cell to hold a double. A DBNull or
                    // any other type throws here.
                    double foldChange = (double)row[item + "_FC_Log2"];
                    // Narrowing to float before formatting limits the printed digits to single
                    // precision.
                    list.Add((float)foldChange);
                }

                result = string.Join(",", list.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
            }

            return result;
        }

        /// <summary>
        /// Returns name|value pairs for the distinct control and external samples behind
        /// compareList. For example, compareList entries A and B sharing control C with externals
        /// EA and EB give C|x,EA|y,EB|z. Returns an empty string when the ID is absent.
        /// </summary>
        string IReportGeneGraph.GetExpressionValue(string key)
        {
            // 리턴할 Expression 값
            string result = string.Empty;

            // 입력된 유전자 이름의 row 찾기
            // - DataTable에서 특정 조건과 일치하는 모든 DataRow를 찾길 원하면 DataTable.Select를 사용
            //   하지만 DataRow배열을 리턴하므로 매번 반환된 배열의 row 의 갯수를 확인해야 한다.
            // - DataTable에서 유니크(unique)한 결과를 리턴할 경우에는 DataTable.Rows.Find()를 사용
            //   입력된 key가 존재하니 존재하지 않든 오직 하나의 결과 row만 리턴한다.

            int rowIndex = int.MinValue;
            for (int i = 0; i < base.table.Rows.Count; i++)
            {
                string primary = base.table.Rows[i][this.PrimaryKey] as string;
                if (primary == key)
                {
                    rowIndex = i;
                    break;
                }
            }

            if (rowIndex >= 0)
            {
                DataRow row = base.table.Rows[rowIndex];
                List<string> sampleNames = new List<string>();
                foreach (string item in this.compareList)
                {
                    string controlName = GetControlName(item);
                    string externalName = GetExternalName(item);

                    sampleNames.Add(controlName);
                    sampleNames.Add(externalName);
                }

                // Distinct keeps first-occurrence order, so a control shared by several
                // comparisons appears once, at the position of its first use.
                sampleNames = sampleNames.Distinct().ToList();

                List<string> list = new List<string>();
                foreach (string item in sampleNames)
                {
                    // Each "_Avg_NData_Log2" cell must hold a double, or the cast throws. The
                    // value is written out using the invariant culture's number format.
                    double value = (double)row[item + "_Avg_NData_Log2"];
                    // Unlike in GetFoldchange, the value stays a double when formatted.
                    list.Add(item+"|"+value.ToString(CultureInfo.InvariantCulture));
                }

                result = string.Join(",", list.ToArray());
            }

            return result;
        }

        /// <summary>
        /// The message puts the PrimaryKey column name, "ID" here, in brackets.
        /// </summary>
        string IReportGeneGraph.ErrorMessage
        {
            get { return "[" + this.PrimaryKey + "] 값을 사용해야 합니다."; }
        }
        #endregion
    }
}
