using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ExcelAddIn1;
using Newtonsoft.Json;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

// The add-in is reached through the static Globals, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExcelAddIn1.Tests
{
    /// <summary>
    /// Opens report workbooks through the add-in as the example does: Excel (the stand-in) opens
    /// the file and the add-in recognises and builds the report.
    /// </summary>
    internal static class TestReports
    {
        public static string Sample(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", name);
        }

        public static ExDEGAAddIn Open(string path)
        {
            Excel.Application app = new Excel.Application();
            ExDEGAAddIn addIn = Example.Program.Start(app);
            Example.Program.Open(app, path);
            return addIn;
        }

        public static BaseReport OpenReport(string path)
        {
            return Open(path).CurrentReport;
        }

        public static string Write(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        public static string Header(string version, string type, string analysis)
        {
            return "[sheet] Report\n@SheetID=Report\n@Company=lordalor\n@Version=" + version
                + "\n@ReportType=" + type + "\n@AnalysisType=" + analysis + "\n";
        }

        /// <summary>
        /// A 3.0 or 4.0 report: the table kept as one property a column (DataHeaders), and the
        /// same table on the sheet below a blank first row.
        /// </summary>
        public static string ColumnReport(string version, string type, string analysis, string[] compares, string[] headers, params object[][] rows)
        {
            StringBuilder text = new StringBuilder(Header(version, type, analysis));
            text.Append("@SampleList=" + JsonConvert.SerializeObject(compares) + "\n");
            text.Append("@DataHeaders=" + JsonConvert.SerializeObject(headers) + "\n");
            for (int c = 0; c < headers.Length; c++)
            {
                text.Append("@" + headers[c] + "=" + JsonConvert.SerializeObject(rows.Select(r => r[c])) + "\n");
            }
            text.Append(new string('\t', headers.Length - 1) + "\n");
            text.Append(string.Join("\t", headers) + "\n");
            foreach (object[] row in rows)
            {
                text.Append(string.Join("\t", row.Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture))) + "\n");
            }
            return Write(text.ToString());
        }

        /// <summary>
        /// Keys of the data rows (below the key header) that no filter hides.
        /// </summary>
        public static List<string> VisibleKeys(BaseReport report)
        {
            Excel.Worksheet sheet = report.Sheet;
            Excel.Range header = sheet.UsedRange.Find(report.PrimaryKey, Type.Missing, Type.Missing, Excel.XlLookAt.xlWhole, Type.Missing, Excel.XlSearchDirection.xlNext, Type.Missing, Type.Missing, Type.Missing);
            List<string> keys = new List<string>();
            for (int row = header.Row + 1; row <= sheet.UsedRange.Rows.Count; row++)
            {
                Excel.Range cell = sheet.Cells[row, header.Column];
                if (!(bool)cell.EntireRow.Hidden)
                {
                    keys.Add(Convert.ToString(cell.Value2));
                }
            }
            return keys;
        }
    }
}
