/*
 * Turns a worksheet of single-analysis RNA results, which has fold change and normalized RC
 * columns but no p-value, into a DataTable. It stores that table as JSON in the sheet's
 * properties, together with the sample list, the GO term list and fixed settings. Make picks one
 * of two header spellings, reads an optional "QuickGo" sheet, builds the table through
 * GenerateReportData, writes the properties and then deletes the QuickGo sheet. GenerateReportData
 * reads the headers and quickGo fields that Make sets, so Make must set them before calling it.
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
  /// Builds the stored report for single analyses; the shape of its table follows the three headers
  /// it checks for.
  /// </summary>
  public class RNASingleReportUpdater : ReportUpdater
  {
    public static string Title = "RNA Single Report";

    public RNASingleReportUpdater(BaseReport report)
    {
      this.report = report;
      this.oReportSheet = report.Sheet;
    }

    /// <summary>
    /// Returns false without writing properties or deleting the QuickGo sheet when the headers do
    /// not match or any row fails.
    /// </summary>
    public bool Make()
    {
      string[] headersNoSpace = {"Gene Symbol", "Fold change", "Normalized RC(log2)"};
      string[] headersWithSpace = {"Gene Symbol", "Fold change", "Normalized RC (log2)"};

      // The two header sets differ only in the space before "(log2)". The first match wins, and
      // the chosen array names each column read later.
      if(IsReportCheck(oReportSheet, headersNoSpace))
      {
        headers = headersNoSpace;
      }
      else if(IsReportCheck(oReportSheet, headersWithSpace))
      {
        headers = headersWithSpace;
      }
      else return false;

      // A missing QuickGo sheet leaves oGOSheet null and skips the GO handling.
      oGOSheet = ExcelUtils.GetWorkSheetByID(report.Info.Workbook,
        "QuickGo");

      if(oGOSheet != null)
      {
        oGOSheet.Visible = Microsoft.Office.Interop.Excel.XlSheetVisibility.xlSheetVisible;
        quickGo = new DataSheet(oGOSheet);
      }

      List<string> sampleList = GetSampleNames(oReportSheet, 1);
      List<string> goNameList = new List<string>();

      // Without GO data, GoList is saved as an empty JSON array.
      if(quickGo != null)
      {
        goNameList = new List<string>(quickGo.QuickGos);
      }

      DataTable dt = GenerateReportData(sampleList);
      if(dt == null) return false;

      ExcelUtils.SetProperties(oReportSheet, "Company", "lordalor");
      ExcelUtils.SetProperties(oReportSheet, "Version", LastUpdateVersion);
      ExcelUtils.SetProperties(oReportSheet, "SheetID", "Report");
      ExcelUtils.SetProperties(oReportSheet, "ReportType", "RNA");
      ExcelUtils.SetProperties(oReportSheet, "AnalysisType", "Single");

      ExcelUtils.SetProperties(oReportSheet, "SampleList", JsonConvert.SerializeObject(sampleList));
      ExcelUtils.SetProperties(oReportSheet, "GoList", JsonConvert.SerializeObject(goNameList));
      ExcelUtils.SetProperties(oReportSheet, "DataTable", JsonConvert.SerializeObject(dt));
      // A p-value setting is stored even though this table has no p-value columns.
      ExcelUtils.SetProperties(oReportSheet, "Foldchange", "1");
      ExcelUtils.SetProperties(oReportSheet, "NormalizedRC", "1");
      ExcelUtils.SetProperties(oReportSheet, "p-value", "1");
      ExcelUtils.DelProperties(oReportSheet, "Samples");

      // Deletion comes last, after the GO flags have been copied into the saved table.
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

      // Control and external names of all samples are gathered. Distinct keeps the first
      // occurrence of each, because a repeated name would make Columns.Add or Dictionary.Add
      // throw.
      List<string> anovaSampleList = new List<string>();

      foreach (string sampleName in sampleList)
      {
        string controlName = GetControlName(sampleName);
        string externalName = GetExternalName(sampleName);

        anovaSampleList.Add(controlName);
        anovaSampleList.Add(externalName);
      }

      anovaSampleList = anovaSampleList.Distinct().ToList();

      // Column order is the gene symbol, then an FC and FC_Log2 pair per sample, then one NRC_Log2
      // column per distinct name, then one string column per GO term.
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

      foreach (string sampleName in anovaSampleList)
      {
        DC = new DataColumn();
        DC.DataType = Type.GetType("System.Decimal");
        DC.ColumnName = sampleName + "_NRC_Log2";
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

      // The gene count sets the number of rows. Each value array is read at the same index, so a
      // shorter array throws inside the try block below.
      List<string> geneNameList = GetKeyData(headers[0], false);

      Dictionary<string, float[]> foldchangeDict = new Dictionary<string, float[]>();
      Dictionary<string, float[]> normalizedRCDict = new Dictionary<string, float[]>();

      foreach (string sampleName in sampleList)
      {
        // The keys match the column names, so each value is looked up and stored under one string.
        foldchangeDict.Add(sampleName + "_FC",GetKeyData<float>(headers[1], sampleName).ToArray());
      }


      foreach (string sampleName in anovaSampleList)
      {
        normalizedRCDict.Add(sampleName + "_NRC_Log2", GetKeyData<float>(headers[2], sampleName).ToArray());
      }

      Dictionary<string, string[]> quickGODict = new Dictionary<string, string[]>();

      if(quickGo != null)
      {
        foreach(string GOName in quickGo.QuickGos)
        {
          quickGODict.Add(GOName, GetQuickGOFlags(GOName).ToArray());
        }
      }

      // Any error while filling rows is shown to the user and null is returned, so Make stores no
      // partial table and reports failure.
      try
      {
        // Row i combines the gene at index i with the i-th entry of every array.
        for (int i = 0; i < geneNameList.Count; i++)
        {
          DR = dt.NewRow();
          DR[headers[0]] = geneNameList[i];

          foreach (string sampleName in sampleList)
          {
            DR[sampleName + "_FC"] = foldchangeDict[sampleName + "_FC"][i];
            // For example, a fold change of 8 gives 3; 0 gives negative infinity and negative
            // values give NaN, which no Decimal holds, so the cell is left empty (DBNull).
            float log2 = (float)Math.Log(
              foldchangeDict[sampleName + "_FC"][i], 2);
            DR[sampleName + "_FC_Log2"] = float.IsInfinity(log2) || float.IsNaN(log2) ? (object)DBNull.Value : log2;
          }

          foreach (string sampleName in anovaSampleList)
          {
            DR[sampleName + "_NRC_Log2"] = normalizedRCDict[sampleName + "_NRC_Log2"][i];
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
