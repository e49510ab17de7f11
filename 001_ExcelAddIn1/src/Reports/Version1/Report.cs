/*
 * Implements the Version1 report base shared by the RNA reports. It loads the sample list, GO
 * list, gene-group list and data table from the report's JSON once and writes them back to the
 * sheet. It also adds or removes QuickGO membership columns and filters the sheet rows. Update
 * combines a gene-group filter with a significance filter for the first selected sample, runs it
 * through DataTable.Select and hands the matching primary keys to the filter methods.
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
    public abstract class Report : BaseReport
    {
        public Report(ReportInfo ri) : base(ri) { }

        override public DataTable GenerateReportData()
        {
            // The table is cached, so later calls return it without re-reading Info, and the lists
            // are deserialized only on the first call.
            if (table != null) return table;

            compareList = JsonConvert.DeserializeObject<List<String>>(Info.SampleList);
            goList = JsonConvert.DeserializeObject<List<String>>(Info.GoList);
            geneGroupList = JsonConvert.DeserializeObject<List<string>>(Info.GeneGroupList);
            table = JsonConvert.DeserializeObject<DataTable>(Info.JSONDataTable);

            // goList and geneGroupList become empty lists when their JSON is null. compareList and
            // table are left as deserialized.
            if (goList == null) goList = new List<String>();
            if (geneGroupList == null) geneGroupList = new List<string>();
            isOpenSuccessed = true;

            return table;
        }

        override public void ApplyChangedReportData()
        {
            // Writes the sample list, GO list and table back as sheet properties, so QuickGO
            // columns added since loading are stored with the table.
            ExcelUtils.SetProperties(Sheet, "SampleList", JsonConvert.SerializeObject(compareList));
            ExcelUtils.SetProperties(Sheet, "GoList", JsonConvert.SerializeObject(goList));
            ExcelUtils.SetProperties(Sheet, "DataTable", JsonConvert.SerializeObject(table));   
        }

        override public bool AddGeneGroupWithQuickGo(string name, string file)
        {
            // A duplicate name returns false before the table is touched.
            if (QuickGos.Contains(name))
            {
                return false;
            }

            // The column is added before the file is read, so the catch block must remove both the
            // column and the name if reading fails.
            table.Columns.Add(name, Type.GetType("System.String"));
            QuickGos.Add(name);

            try
            {
            List<string> set = QuickGoManager.GetSymbolFromQuickGoFile(file);
            // Rows are marked "O" when their Gene Symbol is in the file's symbol set and ""
            // otherwise. An empty set leaves every cell of the new column at its default value.
            if (set.Count() > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    row[name] = set.Contains<object>(row["Gene Symbol"]) ? "O" : "";
                }
            }
            }
            catch (Exception)
            {
                table.Columns.Remove(name);
                QuickGos.Remove(name);
                MessageBox.Show("QuickGO 추가에 실패 했습니다.");
                return false;
            }

            return true;
        }

        override public void DelGeneGroupWithQuickGo(string name)
        {
            if (QuickGos.Contains(name))
            {
                table.Columns.Remove(name);
                QuickGos.Remove(name);
            }
        }

        override public string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType = FoldType.Both)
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
            expression += "[" + control + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + external + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            return "(" + expression + ")";
        }

        /// <summary>
        /// Joins one "= 'O'" test per GO column, using the FilterType member's name as the
        /// operator. For [G1, G2] and a member named OR this gives "([G1] = 'O' OR [G2] = 'O')",
        /// and an empty list gives "()".
        /// </summary>
        override public string GetGOFilterExpression(List<String> goList, FilterType type)
        {
            string expression = string.Empty;

            for (int i = 0, count = goList.Count; i < count; i++)
            {
                if (i == 0)
                {
                    expression += "[" + goList[i] + "] = 'O'";
                }
                else
                {
                    expression += " " + type.ToString() + " ";
                    expression += "[" + goList[i] + "] = 'O'";
                }
            }

            return "(" + expression + ")";
        }

        override public void Update(FoldType foldType = FoldType.Both)
        {
            List<string> filteredKeys = new List<string>();

            DataRow[] rows = null;

            try
            {

            string expression = string.Empty;
            // The gene-group filter is built only when groups are selected, and only the first
            // selected sample feeds the significance filter.
            if (SelectedGeneGroupCount > 0)
            {
                expression += GetGOFilterExpression(selectGeneGroupList, this.GeneGroupFilterType);
            }
            if (SelectedSampleCount > 0)
            {
                if (!String.IsNullOrEmpty(expression)) expression += " AND ";
                expression += GetSignificantExpression(selectSampleList[0], UPFoldchange, DNFoldchange, NormalizedRC, pValue, foldType);
            }

            if (!String.IsNullOrEmpty(expression))
            {
                rows = table.Select(expression);
                for (int i = 0; i < rows.Length; i++)
                {
                    // A primary-key cell that is not a string is added as null.
                    filteredKeys.Add(rows[i][PrimaryKey] as string);
                }

                // No matching rows shows no data, while no filter at all shows every row.
                if (filteredKeys.Count > 0)
                {
                    FilterWithKey(filteredKeys.ToArray(), KeepOpened: true);
                }
                else
                {
                    FilterNoData(KeepOpened: true);
                }
            }
            else
            {
                FilterAllData(KeepOpened: true);
            }

            }
            catch (Exception e)
            {
                // Any exception from building, selecting or filtering is shown to the user instead
                // of propagating.
                MessageBox.Show(e.ToString());
            }
        }
    }
}
