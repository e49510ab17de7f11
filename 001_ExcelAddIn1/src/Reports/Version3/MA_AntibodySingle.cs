/*
 * Builds DataTable filter expressions for an unpaired antibody microarray report and answers chart
 * lookups by ID. Each filter combines four parts: a fold-change threshold, a requirement that both
 * the control's and the external sample's _Flags columns equal 0, an intensity floor that either
 * sample's _NData_Log2 must exceed, and a guard against zero fold change. No p-value clause is
 * built. The GO-graph methods take their thresholds from the report's current properties and the
 * Venn methods from an options table. Both run the expression through table.Select, collect the ID
 * column and intersect it with a gene-group list from the base class.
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
    /// MicroArray Antibody_Unpaired_Report 4.0
    /// </summary>
    public class MA_AntibodySingle : Report, IReportInfo, IReportController, IReportGOGraph, IReportVennController_3, IReportVennController, IReportGeneGraph
    {
        /// <summary>
        /// PrimaryKey names the "ID" column that every row lookup and gene list in this class
        /// reads.
        /// </summary>
        public MA_AntibodySingle(ReportInfo ri) : base(ri)
        {
            this.PrimaryKey = "ID";
        }

        #region Report 공용 메서드
        /// <summary>
        /// Same mapping as in MA_AntibodyRepeat. With a Repeat analysis type, NormalizedRC gives
        /// name_Avg_NData, and otherwise name_NData, so "S1" gives "S1_NData". Unhandled header
        /// types return an empty string. The filters in this class write _NData_Log2 directly,
        /// whatever the analysis type.
        /// </summary>
        public override string GetHeaderName(string name, HEADERTYPE type)
        {
            if (type == HEADERTYPE.Foldchange) return name + "_FC";
            if (type == HEADERTYPE.Foldchange_Log2) return name + "_FC_Log2";

            if (type == HEADERTYPE.NormalizedRC)
            {
                // The three Repeat analysis types share the averaged names, and every other type
                // falls through to the plain _NData name.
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
        string IReportInfo.FC_Title_Values { get { return "Fold change"; } }
        string[] IReportInfo.FC_Values { get { return new string[] { "1.3", "1.5", "2", "3", "4" }; } }
        /// <summary>
        /// Index 2 selects "2" from FC_Values.
        /// </summary>
        int IReportInfo.Default_FC_Index { get { return 2; } }

        /// <summary>
        /// The title refers to single normalized values, which match the _NData_Log2 columns the
        /// filters below compare.
        /// </summary>
        string IReportInfo.B_Controller_Title { get { return "Normalized data (log2)"; } }
        string[] IReportInfo.NRC_Values { get { return new string[] { "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10" }; } }
        /// <summary>
        /// Index 5 selects "1" from NRC_Values, the default log2 intensity floor.
        /// </summary>
        int IReportInfo.Default_NRC_Index { get { return 5; } }

        string IReportInfo.C_Controller_Title { get { return "p-value"; } }
        string[] IReportInfo.PV_Values { get { return new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" }; } }
        /// <summary>
        /// Index 4 selects "0.05" from PV_Values.
        /// </summary>
        int IReportInfo.Default_PV_Index { get { return 4; } }

        string IReportInfo.GeneGraphTitle { get { return "Selected Gene Plot (ID)"; } }
        #endregion

        #region IReportController 멤버
        //주요 유전자 선정 바 관련
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType = FoldType.Both)
        {
            //컨트롤/시료 정보
            string exp = string.Empty;
            // With FoldType.Dn, dnfold 0.5 and normalizedRC 1 the result is (([S1_FC] < 0.5) AND
            // (([E_Flags] = 0) AND ([C_Flags] = 0)) AND ([C_NData_Log2] > 1 OR [E_NData_Log2] >
            // 1)) AND [S1_FC] <> 0. Here C and E are the control and external names for S1.
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            //기준값계산
            if (foldType == FoldType.Both)
            {
                // Invariant-culture formatting keeps a period as the decimal separator, which the
                // DataTable expression parser reads whatever the user's locale.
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
            // Both flag columns must be exactly 0, so a row flagged in either sample is dropped
            // whatever its fold change.
            exp += "([" + externalName + "_Flags] = 0)";
            exp += " AND ";
            exp += "([" + controlName + "_Flags] = 0)";
            exp += ")";

            exp += " AND (";
            // For intensity, either sample above the floor is enough, unlike the flag test, which
            // needs both samples.
            exp += "[" + controlName + "_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            exp += " OR ";
            exp += "[" + externalName + "_NData_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            exp += ")";

            // The outer parentheses make the whole filter one operand, so zero fold change is
            // excluded in every direction.
            return "(" + exp + ") AND [" + sample + "_FC] <> 0";
        }
        #endregion

        #region IReportGOGraph 멤버
        /// <summary>
        /// The three expression-string members throw NotSupportedException, so for this report only
        /// the WithGeneSymbol members return results.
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

        List<string> IReportGOGraph.GetTotalWithGeneSymbol(string go)
        {
            // The total list is the base class's gene-group list for go, with no threshold
            // applied.
            return GetGeneListWithGeneGroup(go);
        }

        /// <summary>
        /// The thresholds come from the report's current properties, not from options.
        /// </summary>
        List<string> IReportGOGraph.GetUpWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string exp = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            //기준값 계산
            float u = UPFoldchange;
            float c = NormalizedRC;

            //대조군
            exp += "[" + sample + "_FC] > " + u.ToString(CultureInfo.InvariantCulture);
            exp += " AND (";
            exp += "([" + externalName + "_Flags] = 0)";
            exp += " AND ";
            exp += "([" + controlName + "_Flags] = 0)";
            exp += ")";
            // The flag test and the intensity test sit in separate parenthesized groups, so the OR
            // between the two intensity comparisons cannot loosen the flag requirement.
            exp += " AND (";
            exp += "[" + controlName + "_NData_Log2] > " + c.ToString(CultureInfo.InvariantCulture);
            exp += " OR ";
            exp += "[" + externalName + "_NData_Log2] > " + c.ToString(CultureInfo.InvariantCulture);
            exp += ") AND [" + sample + "_FC] <> 0";

            List<string> list = new List<string>();
            // Select throws if any referenced column, such as a sample's _Flags or _NData_Log2, is
            // absent from the table.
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

            // The list has passed through Intersect, which keeps row order but drops duplicate IDs
            // and any ID outside the gene group for go.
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

            //대조군
            exp += "[" + sample + "_FC] < " + d.ToString(CultureInfo.InvariantCulture);
            exp += " AND (";
            exp += "([" + externalName + "_Flags] = 0)";
            exp += " AND ";
            exp += "([" + controlName + "_Flags] = 0)";
            exp += ")";
            exp += " AND (";
            exp += "[" + controlName + "_NData_Log2] > " + c.ToString(CultureInfo.InvariantCulture);
            exp += " OR ";
            exp += "[" + externalName + "_NData_Log2] > " + c.ToString(CultureInfo.InvariantCulture);
            exp += ") AND [" + sample + "_FC] <> 0";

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
        /// Venn variant that compares log2 fold change and reads only the "FoldChange(Log2)" and
        /// "ReadCount(Log2)" entries of options. Each must hold a boxed float: a missing key makes
        /// the unboxing cast throw NullReferenceException, and a boxed double throws
        /// InvalidCastException.
        /// </summary>
        List<string> IReportVennController_3.GetUp(string sample, List<string> ids, FilterType type, Hashtable options)
        {
            //기본 exp
            string exp = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            //기준값 계산
            float f = (float)options["FoldChange(Log2)"];
            float r = (float)options["ReadCount(Log2)"];

            //대조군
            exp += "[" + sample + "_FC_Log2] > " + f.ToString(CultureInfo.InvariantCulture);
            exp += " AND (";
            exp += "([" + externalName + "_Flags] = 0)";
            exp += " AND ";
            exp += "([" + controlName + "_Flags] = 0)";
            exp += ")";
            exp += "AND (";
            exp += "[" + controlName + "_NData_Log2] > " + r.ToString(CultureInfo.InvariantCulture);
            exp += " OR ";
            exp += "[" + externalName + "_NData_Log2] > " + r.ToString(CultureInfo.InvariantCulture);
            exp += ") AND [" + sample + "_FC] <> 0";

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
        /// Uses the same "FoldChange(Log2)" entry as GetUp with the comparison reversed. A value of
        /// -1 keeps rows under -1, while +1 would also keep rows between 0 and 1.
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

            //대조군
            exp += "[" + sample + "_FC_Log2] < " + f.ToString(CultureInfo.InvariantCulture);
            exp += " AND (";
            exp += "([" + externalName + "_Flags] = 0)";
            exp += " AND ";
            exp += "([" + controlName + "_Flags] = 0)";
            exp += ")";
            exp += "AND (";
            exp += "[" + controlName + "_NData_Log2] > " + r.ToString(CultureInfo.InvariantCulture);
            exp += " OR ";
            exp += "[" + externalName + "_NData_Log2] > " + r.ToString(CultureInfo.InvariantCulture);
            exp += ") AND [" + sample + "_FC] <> 0";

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
        /// A new dictionary is built on each get, so a caller's changes to it do not persist.
        /// </summary>
        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("Chart1", "Normailzed Data (log2)");
                dic.Add("Chart2", "Fold Change (log2)");
                return dic;
            }
        } // 차트 Y축 제목 지정

        /// <summary>
        /// Returns the log2 fold changes for the ID in compareList order, joined by commas.
        /// Returns an empty string when the ID is absent. The first matching row is used.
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
            // Linear scan comparing each ID cell with key by ordinal string equality. Rows with a
            // non-string ID never match a non-null key.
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
                // An empty compareList yields an empty string even when the ID exists.
                foreach (string item in this.compareList)
                {
                    // Each "_FC_Log2" cell must be a non-null double, or the cast throws.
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
        /// compareList. For example, entries A and B sharing control C with externals EA and EB
        /// give C|x,EA|y,EB|z. Returns an empty string when the ID is absent.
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
                    // Reads the single-sample _NData_Log2 column rather than an average. Each cell
                    // must hold a non-null double or the cast throws, and the value is formatted
                    // with the invariant culture.
                    double value = (double)row[item + "_NData_Log2"];
                    list.Add(item + "|" + value.ToString(CultureInfo.InvariantCulture));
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
