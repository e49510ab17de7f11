/*
 * Turns a worksheet of repeat-analysis RNA results into a DataTable and saves it as JSON in the
 * sheet's properties, together with the sample list, the GO term list and fixed settings. Make
 * checks the sheet's headers against two spellings and reads an optional sheet with the ID
 * "QuickGo". It then calls GenerateReportData, writes the properties and deletes the QuickGo
 * sheet. GenerateReportData defines every column first, then loads each data column into an array
 * indexed by gene row, and then fills the rows by that index. The headers and quickGo fields set
 * in Make are read by GenerateReportData, so Make must set them before it calls
 * GenerateReportData.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;


namespace ExcelAddIn1
{
  /// <summary>
  /// Builds the stored report for repeat analyses, whose input has fold change, p-value and
  /// "Average of Normalized RC" columns per sample.
  /// </summary>
  public class RNARepeatReportUpdater : ReportUpdater
  {
    public static string Title = "RNA Repeat Report";

    public RNARepeatReportUpdater(BaseReport report)
    {
      this.report = report;
      this.oReportSheet = report.Sheet;
    }

    /// <summary>
    /// Returns false when neither header set matches or the table cannot be built; in both cases no
    /// property is written and the QuickGo sheet is kept.
    /// </summary>
    public bool Make()
    {
      string[] headersNoSpace = new string[]{"Gene Symbol", "Fold change", "p-value",
        "Average of Normalized RC(log2)"};
      string[] headersWithSpace = new string[]{"Gene Symbol", "Fold change", "p-value",
        "Average of Normalized RC (log2)"};

      // The two header sets differ only in the space before "(log2)". The first match wins, and
      // the chosen array names every column read later.
      if(IsReportCheck(oReportSheet, headersNoSpace))
      {
        headers = headersNoSpace;
      }
      else if(IsReportCheck(oReportSheet, headersWithSpace))
      {
        headers = headersWithSpace;
      }
      else return false;

      // When no sheet has this ID, oGOSheet is null and nothing is read from it.
      oGOSheet = ExcelUtils.GetWorkSheetByID(report.Info.Workbook,
        "QuickGo");

      if(oGOSheet != null)
      {
        oGOSheet.Visible = Microsoft.Office.Interop.Excel.XlSheetVisibility.xlSheetVisible;
        quickGo = new DataSheet(oGOSheet);
      }

      List<string> sampleList = GetSampleNames(oReportSheet, 1);
      List<string> goNameList = new List<string>();

      // Without GO data, GoList is stored as an empty JSON array.
      if(quickGo != null)
      {
        goNameList = new List<string>(quickGo.QuickGos);
      }

      // A null table means row filling failed and the error was already shown.
      DataTable dt = GenerateReportData(sampleList);
      if(dt == null) return false;

      ExcelUtils.SetProperties(oReportSheet, "Company", "lordalor");
      ExcelUtils.SetProperties(oReportSheet, "Version", LastUpdateVersion);
      ExcelUtils.SetProperties(oReportSheet, "SheetID", "Report");
      ExcelUtils.SetProperties(oReportSheet, "ReportType", "RNA");
      ExcelUtils.SetProperties(oReportSheet, "AnalysisType", "Repeat");

      ExcelUtils.SetProperties(oReportSheet, "SampleList", JsonConvert.SerializeObject(sampleList));
      ExcelUtils.SetProperties(oReportSheet, "GoList", JsonConvert.SerializeObject(goNameList));
      ExcelUtils.SetProperties(oReportSheet, "DataTable", JsonConvert.SerializeObject(dt));
      ExcelUtils.SetProperties(oReportSheet, "Foldchange", "1");
      ExcelUtils.SetProperties(oReportSheet, "NormalizedRC", "1");
      ExcelUtils.SetProperties(oReportSheet, "p-value", "1");
      ExcelUtils.DelProperties(oReportSheet, "Samples");

      // The sheet is deleted only after its GO flags have been copied into the table and saved.
      if(oGOSheet != null)
      {
        oGOSheet.Delete();
      }

      return true;
    }

    private DataTable GenerateReportData(List<string> sampleList)
    {
      DataTable dt = new DataTable();

      DataColumn DC;
      DataRow DR;

      // Each sample adds its control and external names. Distinct keeps the first occurrence of
      // each name, so a name shared by several samples gets one column and one dictionary entry. A
      // repeated name would make Columns.Add or Dictionary.Add throw.
      List<string> anovaSampleList = new List<string>();

      foreach (string sampleName in sampleList)
      {
        string controlName = GetControlName(sampleName);
        string externalName = GetExternalName(sampleName);

        anovaSampleList.Add(controlName);
        anovaSampleList.Add(externalName);
      }

      anovaSampleList = anovaSampleList.Distinct().ToList();

      // Column order is the gene symbol, then an FC and FC_Log2 pair per sample, then all PV
      // columns, then one Avg_NRC_Log2 column per distinct name, then one string column per GO
      // term.
      DC = new DataColumn();
      DC.DataType = Type.GetType("System.String");
      DC.ColumnName = headers[0];
      dt.Columns.Add(DC);

      foreach (string sampleName in sampleList)
      {
        DC = new DataColumn();
        DC.DataType = Type.GetType("System.Decimal");
        DC.ColumnName = sampleName + "_FC";
        dt.Columns.Add(DC);

        DC = new DataColumn();
        DC.DataType = Type.GetType("System.Decimal");
        DC.ColumnName = sampleName + "_FC_Log2";
        dt.Columns.Add(DC);
      }

      foreach (string sampleName in sampleList)
      {
        DC = new DataColumn();
        DC.DataType = Type.GetType("System.Decimal");
        DC.ColumnName = sampleName + "_PV";
        dt.Columns.Add(DC);
      }

      foreach (string sampleName in anovaSampleList)
      {
        DC = new DataColumn();
        DC.DataType = Type.GetType("System.Decimal");
        DC.ColumnName = sampleName + "_Avg_NRC_Log2";
        dt.Columns.Add(DC);
      }

      if(quickGo != null)
      {
        foreach(string GOName in quickGo.QuickGos)
        {
          DC = new DataColumn();
          DC.DataType = Type.GetType("System.String");
          DC.ColumnName = GOName;
          dt.Columns.Add(DC);
        }
      }

      // The gene list sets the row count. Each per-sample array is read with the same row index i,
      // so a shorter array throws inside the try block below.
      List<string> geneNameList = GetKeyData(headers[0], false);

      Dictionary<string, float[]> foldchangeDict = new Dictionary<string, float[]>();
      Dictionary<string, float[]> pvalueDict = new Dictionary<string, float[]>();
      Dictionary<string, float[]> averageNormalizedRCDict = new Dictionary<string, float[]>();

      foreach (string sampleName in sampleList)
      {
        // Dictionary keys equal the column names, so the fill loop uses one string for both
        // lookups.
        foldchangeDict.Add(sampleName + "_FC",GetKeyData<float>(headers[1], sampleName).ToArray());
        pvalueDict.Add(sampleName + "_PV", GetKeyData<float>(headers[2], sampleName).ToArray());
      }


      foreach (string sampleName in anovaSampleList)
      {
        averageNormalizedRCDict.Add(sampleName + "_Avg_NRC_Log2", GetKeyData<float>(headers[3], sampleName).ToArray());
      }

      Dictionary<string, string[]> quickGODict = new Dictionary<string, string[]>();

      if(quickGo != null)
      {
        foreach(string GOName in quickGo.QuickGos)
        {
          quickGODict.Add(GOName, GetQuickGOFlags(GOName).ToArray());
        }
      }

      // A failure on any row stops filling, shows the exception and returns null, so Make stores
      // no partial table and reports failure.
      try
      {
        // Row i joins the gene at index i with the i-th value from every array.
        for (int i = 0; i < geneNameList.Count; i++)
        {
          DR = dt.NewRow();
          DR[headers[0]] = geneNameList[i];

          foreach (string sampleName in sampleList)
          {
            DR[sampleName + "_FC"] = foldchangeDict[sampleName + "_FC"][i];
            // Log2 of the fold change, for example 4 gives 2 and 0.5 gives -1; a fold change of 0
            // gives negative infinity and a negative one gives NaN, which no Decimal holds, so the
            // cell is left empty (DBNull).
            float log2 = (float)Math.Log(
              foldchangeDict[sampleName + "_FC"][i], 2);
            DR[sampleName + "_FC_Log2"] = float.IsInfinity(log2) || float.IsNaN(log2) ? (object)DBNull.Value : log2;
            DR[sampleName + "_PV"] = pvalueDict[sampleName + "_PV"][i];
          }

          foreach (string sampleName in anovaSampleList)
          {
            DR[sampleName + "_Avg_NRC_Log2"] = averageNormalizedRCDict[sampleName + "_Avg_NRC_Log2"][i];
          }

          if (quickGo != null)
          {
            foreach (string GOName in quickGo.QuickGos)
            {
              DR[GOName] = quickGODict[GOName][i];
            }
          }

          dt.Rows.Add(DR);
        }
      }
      catch (Exception e)
      {
        MessageBox.Show(e.ToString());
        return null;
      }

      return dt;
    }
  }
}
