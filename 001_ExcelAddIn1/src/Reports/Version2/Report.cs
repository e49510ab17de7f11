/*
 * Shared base for the version-2 reports. It loads the sample list, GO list, gene-group list and
 * data table from the JSON held in ReportInfo, writes them back to sheet properties, manages
 * QuickGO columns whose cells are "O" or empty, and filters the visible rows. GenerateReportData
 * must run before the other members, because they read the table and lists it fills; later calls
 * return the cached table. Update combines the GO filter of the selected gene groups with the
 * first selected sample's significance expression. It then runs DataTable.Select and passes the
 * primary keys of the matching rows to the base class's filter calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace ExcelAddIn1.Reports.Version2
{
    public abstract class Report : BaseReport
    {
        public override List<string> QuickGos { get { return goList; } }
        public Report(ReportInfo ri) : base(ri) { }

        public override DataTable GenerateReportData()
        {
            // The table is cached, so only the first call deserializes Info. Later calls return
            // the same instance, including any QuickGO columns added since.
            if (table != null) return table;

            compareList = JsonConvert.DeserializeObject<List<string>>(Info.SampleList);
            goList = JsonConvert.DeserializeObject<List<string>>(Info.GoList);
            geneGroupList = JsonConvert.DeserializeObject<List<string>>(Info.GeneGroupList);
            table = JsonConvert.DeserializeObject<DataTable>(Info.JSONDataTable);

            // A missing list in the JSON deserializes to null, so an empty list is put in its
            // place. QuickGos.Contains and Add then work without checks.
            if (goList == null) goList = new List<string>();
            if (geneGroupList == null) geneGroupList = new List<string>();

            isOpenSuccessed = true;
            return table;
        }

        public override void ApplyChangedReportData()
        {
            ExcelUtils.SetProperties(Sheet, "SampleList", JsonConvert.SerializeObject(compareList));
            ExcelUtils.SetProperties(Sheet, "GoList", JsonConvert.SerializeObject(goList));
            ExcelUtils.SetProperties(Sheet, "DataTable", JsonConvert.SerializeObject(table));
        }

        public override bool AddGeneGroupWithQuickGo(string name, string file)
        {
            // A name that is already present is rejected, so each QuickGO name maps to exactly one
            // column.
            if (QuickGos.Contains(name)) return false;

            table.Columns.Add(name, System.Type.GetType("System.String"));
            QuickGos.Add(name);
            try
            {
                List<string> symbols = QuickGoManager.GetSymbolFromQuickGoFile(file);
                // If the file yields no symbols, the new column is kept with DBNull in every row
                // and the name stays registered.
                if (symbols.Count() > 0)
                {
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        DataRow dr = table.Rows[i];
                        // A row is marked "O" when its Gene Symbol is in the file's symbols and ""
                        // otherwise. The GO filters test only for "O".
                        dr[name] = symbols.Contains<object>(dr["Gene Symbol"]) ? "O" : "";
                    }
                }
            }
            catch(Exception)
            {
                // When reading the file fails, the column added above and the name are removed,
                // so the same name can be added again.
                table.Columns.Remove(name);
                QuickGos.Remove(name);
                System.Windows.Forms.MessageBox.Show("QuickGO 추가에 실패 했습니다.");
                return false;
            }
            return true;
        }


        /// <summary>
        /// The microarray reports keep their expression as "_Raw" (Agilent) or "_NData"
        /// (Affymetrix) columns, averaged ("_Avg") in the repeat analyses; RNA keeps the base names.
        /// </summary>
        public override string GetHeaderName(string name, HEADERTYPE type)
        {
            // For example, name "C" with NormalizedRC_Log2 in a repeat analysis of the _Raw type
            // gives "C_Avg_Raw_Log2".
            string data = ri.ReportType == ReportType.Array_Agilent ? "_Raw" : ri.ReportType == ReportType.Array_Affymetrix ? "_NData" : null;
            if (data == null || (type != HEADERTYPE.NormalizedRC && type != HEADERTYPE.NormalizedRC_Log2))
            {
                return base.GetHeaderName(name, type);
            }
            bool repeat = ri.AnalysisType == AnalysisType.Repeat || ri.AnalysisType == AnalysisType.Repeat_One || ri.AnalysisType == AnalysisType.Repeat_Two;
            return name + (repeat ? "_Avg" : "") + data + (type == HEADERTYPE.NormalizedRC_Log2 ? "_Log2" : "");
        }

        /// <summary>
        /// A group is a column of the table: its genes are the keys of the rows the group's GO
        /// filter selects (marked "O").
        /// </summary>
        public override List<string> GetGeneListWithGeneGroup(string name)
        {
            // A null name or a name with no column gives an empty list instead of a Select error.
            if (name == null || !table.Columns.Contains(name)) return new List<string>();
            return table.Select(GetGOFilterExpression(new List<string> { name }, FilterType.AND)).Select(r => Convert.ToString(r[PrimaryKey])).ToList();
        }

        public override void DelGeneGroupWithQuickGo(string name)
        {
        // Each removal is checked first, so deleting an unknown name does nothing.
        if (table.Columns.Contains(name))
    {
    table.Columns.Remove(name);
    }
    if (QuickGos.Contains(name))
    {
    QuickGos.Remove(name);
    }
    }
    /// <summary>
    /// This is the default expression for reports that don't override it. It tests _NRC_Log2 and
    /// never adds a p-value term.
    /// </summary>
    public override string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType = FoldType.Both)
	{
	string expression = string.Empty;
	string cName = GetControlName(sample);
	string eName = GetExternalName(sample);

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
    expression += "[" + cName + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
    expression += " OR ";
    expression += "[" + eName + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
    expression += ")";

    return "(" + expression + ")";
}
/// <summary>
/// The names are joined with the FilterType name. For example, [A, B] with AND gives "([A] = 'O'
/// AND [B] = 'O')". An empty list gives "()".
/// </summary>
public override string GetGOFilterExpression(List<string> goList, FilterType type)
{
string expression = string.Empty;
int goCount = goList.Count;
for (int i = 0; i < goCount; i++)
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

public override void Update(FoldType foldType = FoldType.Both)
{
List<string> filteredKeys = new List<string>();
DataRow[] rows = null;
try
{
string strExpression = string.Empty;

// A gene-group filter comes first, and the sample expression is appended with AND.
if (SelectedGeneGroupCount > 0)
{
strExpression += GetGOFilterExpression(selectGeneGroupList, GeneGroupFilterType);
}

if (SelectedSampleCount > 0)
{
if (!string.IsNullOrEmpty(strExpression)) strExpression += " AND ";
// Only the first selected sample is used, even when more are selected.
strExpression += GetSignificantExpression(selectSampleList[0], UPFoldchange, DNFoldchange, NormalizedRC, pValue, foldType);
}

if (!string.IsNullOrEmpty(strExpression))
{
// Rows are kept or hidden by their primary key. An empty result leads to FilterNoData, not
// FilterAllData.
rows = table.Select(strExpression);
for (int j = 0, m = rows.Length; j < m; j++)
{
filteredKeys.Add(rows[j][PrimaryKey] as string);
}
if (filteredKeys.Count > 0)
{
FilterWithKey(filteredKeys.ToArray(), true);
}
else
{
FilterNoData(true);
}
}
else
{
// With no group and no sample selected, every row is shown.
FilterAllData(true);
}
}
catch (Exception ex)
{
// Any failure, such as a malformed expression or a missing column, is shown to the user in a
// message box, and the filter state is left unchanged.
System.Windows.Forms.MessageBox.Show(ex.ToString());
}
}
}
}
