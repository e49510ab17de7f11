/*
 * Base class for version 4 reports. It loads report data from JSON properties of the report info
 * into a DataTable, writes it back, and filters the sheet by the keys of matching rows.
 * GenerateReportData fills table, compareList and geneGroupDict, which the expression, Update and
 * Filter methods all read, so it has to run before them. Update and Filter collect keys from a
 * DataTable.Select match and intersect them with the selected gene groups when any are selected.
 * They then show all rows, only those keys, or none.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using Newtonsoft.Json;

namespace ExcelAddIn1.Reports.Version4
{
    public abstract class Report : BaseReport
    {
        /// <summary>
        /// The quick GO names are the keys of the loaded gene groups.
        /// </summary>
        public override List<string> QuickGos { get { return geneGroupDict.Keys.ToList(); } }

        public Report(ReportInfo ri) : base(ri)
        {
        }

        #region 리포트 생성 / 업데이트
        /// <summary>
        /// Later calls return the cached table. On the first call, each header in "DataHeaders"
        /// names a property that holds that column's values as a JSON list, and the
        /// header-to-values dictionary is converted into the table. A missing gene group list
        /// becomes empty, and any group whose JSON is empty is skipped.
        /// </summary>
        public override DataTable GenerateReportData()
        {
            if (table != null)
                return table;

            compareList = JsonConvert.DeserializeObject<List<string>>(Info.SampleList);
            List<string> columns = new List<string>();

            columns = JsonConvert.DeserializeObject<List<string>>(Info.GetProperties("DataHeaders"));

            Dictionary<string, List<object>> dic = new Dictionary<string, List<object>>();
            foreach (var item in columns)
            {
                dic.Add(item, JsonConvert.DeserializeObject<List<object>>(Info.GetProperties(item)));
            }
            table = DictionaryToDataTable.ConvertTo(dic, "DataTable");
            geneGroupList = JsonConvert.DeserializeObject<List<string>>(Info.GeneGroupList);

            if (geneGroupList == null) geneGroupList = new List<string>();
            foreach (var item in geneGroupList)
            {
                string js = Info.GetProperties(item);
                if (!string.IsNullOrEmpty(js))
                {
                    // A group that fails to deserialize, or a duplicate name rejected by Add, is
                    // shown in a message box and skipped while loading continues.
                    try
                    {
                        GeneGroupInfo data = JsonConvert.DeserializeObject<GeneGroupInfo>(js);
                        geneGroupDict.Add(item, data);
                    }catch(Exception e)
                    {
                        MessageBox.Show(e.ToString());
                    }
                }
            }
            isOpenSuccessed = true;
            return table;
        }

        /// <summary>
        /// Writes the group names, each group, the column names (DataHeaders) and each table column
        /// back as JSON. Column names become property keys, matching how GenerateReportData reads
        /// them.
        /// </summary>
        public override void ApplyChangedReportData()
        {
            // The group list goes to the sheet through ExcelUtils, while the groups and columns go
            // through ri.
            ExcelUtils.SetProperties(Sheet, "GeneGroupList", JsonConvert.SerializeObject(geneGroupDict.Keys));
            foreach (KeyValuePair<string, GeneGroupInfo> pair in geneGroupDict)
            {
                ri.SetProperties(pair.Key, JsonConvert.SerializeObject(pair.Value));
            }

            var columns = table.Columns;
            ri.SetProperties("DataHeaders", JsonConvert.SerializeObject(columns.Cast<DataColumn>().Select(c => c.ColumnName)));

            for (int j = 0; j < table.Columns.Count; j++)
            {
                // Each column is serialized by position, and ToList runs the lambda before the
                // loop moves on.
                int i = j;
                
                ri.SetProperties(columns[i].ColumnName, JsonConvert.SerializeObject(table.AsEnumerable().Select(r => r.Field<object>(i)).ToList()));
            }

            _SelectedSample = selectSampleList;

        }
        #endregion

        #region AddGeneGroup
        /// <summary>
        /// Returns false and keeps the existing group when the name is already taken, so nothing is
        /// replaced.
        /// </summary>
        public override bool AddGeneGroup(string groupName, GeneGroupInfo data)
        {
            if (geneGroupDict.ContainsKey(groupName))
            {
                return false;
            }
            else
            {
                geneGroupDict.Add(groupName, data);
                return true;
            }
        }
        #endregion

        #region 리포트 테입별 분석 결과 Expression.
        /// <summary>
        /// With sample "S", control "C", external "E", upfold 2, normalizedRC 1 and FoldType.Up,
        /// this gives "(([S_FC] &gt; 2) AND ([C_NRC_Log2] &gt; 1 OR [E_NRC_Log2] &gt; 1)) AND
        /// [S_FC] &lt;&gt; 0". Rows with a zero fold change therefore never match.
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, 
            float normalizedRC, float pValue, FoldType foldType = FoldType.Both)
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

            return "(" + expression + ") AND [" + sample + "_FC] <> 0";
        }

        public override string GetGOFilterExpression(List<string> goList, FilterType type) { return null; }

        #endregion

        #region 리포트 테입별 차트 출력 업데이트
        /// <summary>
        /// Only the first selected sample shapes the expression. With gene groups selected but no
        /// sample, the expression stays empty and DataTable.Select with an empty filter returns all
        /// rows, so the gene groups alone decide the result. With neither selected, every row is
        /// shown.
        /// </summary>
        public override void Update(FoldType foldType = FoldType.Both)
        {
            List<string> list = new List<string>();
            string value;
            DataRow[] rows = null;
            try
            {
                string expression = string.Empty;

                if (SelectedSampleCount > 0)
                {
                    if (!string.IsNullOrEmpty(expression)) expression += " AND ";
                    expression += GetSignificantExpression(selectSampleList[0], UPFoldchange, DNFoldchange, NormalizedRC, pValue, foldType);
                }

                if (SelectedGeneGroupCount != 0 || SelectedSampleCount != 0)
                {
                    rows = table.Select(expression);

                    for (int i = 0; i < rows.Length; i++)
                    {
                        value = rows[i][PrimaryKey] as string;
                        list.Add(value);
                    }

                    if (SelectedGeneGroupCount != 0)
                        list = GetGeneListWithSelectGeneGroup(GeneGroupFilterType)?.Intersect(list).ToList();

                    if (list?.Count > 0)
                    {
                        FilterWithKey(list.ToArray());
                    }
                    else
                    {
                        FilterNoData();
                    }
                }
                else
                {
                    FilterAllData();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }
        #endregion
        
        #region Find Filter
        /// <summary>
        /// Unlike Update, exceptions from Select reach the caller. UserInfo.FindIDS receives the
        /// key list in every branch, null included. A list as long as the table shows all data
        /// instead of filtering by key.
        /// </summary>
        public override void Filter(string expression)
        {
            List<string> list = new List<string>();
            string value;
            DataRow[] rows = null;

            rows = table.Select(expression);

            for (int i = 0; i < rows.Length; i++)
            {
                value = rows[i][PrimaryKey] as string;
                list.Add(value);
            }

            if (SelectedGeneGroupCount != 0)
                list = GetGeneListWithSelectGeneGroup(GeneGroupFilterType)?.Intersect(list).ToList();

            if (list?.Count == table.Rows.Count)
            {
                UserInfo.FindIDS = list;
                FilterAllData();
            }
            else if (list?.Count > 0)
            {
                UserInfo.FindIDS = list;
                FilterWithKey(list.ToArray());
            }
            else
            {
                UserInfo.FindIDS = list;
                FilterNoData();
            }
        }
        #endregion
    }
}
