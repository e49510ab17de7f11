using System;
using ExcelAddIn1;
using Excel = Microsoft.Office.Interop.Excel;

namespace Example
{
    /// <summary>
    /// Plays Excel's and the VSTO runtime's part for the add-in: starts Excel (the stand-in),
    /// loads the add-in, raises its Startup and opens each workbook file given, then prints what
    /// the add-in made of it.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            Excel.Application app = new Excel.Application();
            ExDEGAAddIn addIn = Start(app);
            foreach (string path in args)
            {
                Console.WriteLine(path);
                try
                {
                    Open(app, path);
                    Console.WriteLine(Describe(addIn));
                }
                catch (Exception e)
                {
                    Console.WriteLine("  error: " + e.Message);
                }
            }
            return 0;
        }

        /// <summary>
        /// What the VSTO runtime does: create the add-in, hand it Excel, raise Startup.
        /// </summary>
        public static ExDEGAAddIn Start(Excel.Application app)
        {
            ExDEGAAddIn addIn = new ExDEGAAddIn();
            addIn.Application = app;
            addIn.OnStartup();
            return addIn;
        }

        /// <summary>
        /// Opens the workbook as Excel does, which raises the add-in's WorkbookOpen. Mono has no
        /// WPF, so the start dialog that a company report brings up cannot show here: its Start
        /// button's work (OnExDEGAStart) is done in its place.
        /// </summary>
        public static void Open(Excel.Application app, string path)
        {
            try
            {
                app.Workbooks.Open(path);
            }
            catch (Exception e) when (System.IO.File.Exists(path) && (e is System.IO.FileNotFoundException || e is TypeLoadException))
            {
                Console.WriteLine("  the start dialog cannot show here (" + e.GetType().Name + "): Start is pressed for it");
                Globals.ExDEGAAddIn.OnExDEGAStart();
            }
        }

        public static string Describe(ExDEGAAddIn addIn)
        {
            ReportInfo info = addIn.OpenReportInfo;
            if (info == null)
            {
                return "  not a company report";
            }
            string text = "  version " + info.Version + ", " + info.ReportType + " " + info.AnalysisType;
            BaseReport report = addIn.CurrentReport;
            if (report == null)
            {
                return text + ": no report of this version and type";
            }
            return text + ": " + report.GetType().FullName + ", " + report.GetDataTable().Rows.Count
                + " genes, comparisons " + string.Join(", ", report.Compares);
        }
    }
}
