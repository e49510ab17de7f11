using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Office.Tools;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn1
{
    /// <summary>
    /// The add-in. When a workbook that is a company report opens, it asks through the start
    /// dialog whether to use ExDEGA, builds the report (updating one older than 2.0 first) and
    /// shows the analysis and gene-group task panes; activating a workbook brings back its report
    /// and panes.
    /// </summary>
    public partial class ExDEGAAddIn : Microsoft.Office.Tools.Excel.AddInBase
    {
        private readonly Dictionary<Excel.Workbook, BaseReport> reports = new Dictionary<Excel.Workbook, BaseReport>();
        private readonly Dictionary<Excel.Workbook, List<CustomTaskPane>> taskPanes = new Dictionary<Excel.Workbook, List<CustomTaskPane>>();
        private Excel.Workbook activeWorkbook;

        public ExDEGAAddIn()
        {
            Globals.ExDEGAAddIn = this;
            InternalStartup();
        }

        /// <summary>
        /// Set by the host before Startup.
        /// </summary>
        public Excel.Application Application { get; set; }

        public string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(3); }
        }

        /// <summary>
        /// The company report being opened; the start dialog and OnExDEGAStart work on it.
        /// </summary>
        public ReportInfo OpenReportInfo { get; private set; }

        public BaseReport CurrentReport { get; private set; }

        private void ExDEGAAddIn_Startup(object sender, EventArgs e)
        {
            Application.WorkbookOpen += OnWorkbookOpen;
            Application.WorkbookActivate += OnWorkbookActivate;
        }

        private void ExDEGAAddIn_Shutdown(object sender, EventArgs e)
        {
            Application.WorkbookOpen -= OnWorkbookOpen;
            Application.WorkbookActivate -= OnWorkbookActivate;
        }

        private void OnWorkbookOpen(Excel.Workbook wb)
        {
            activeWorkbook = wb;
            ReportInfo info = new ReportInfo(wb);
            CurrentReport = null;
            OpenReportInfo = info.IsLORDALOR() ? info : null;
            if (OpenReportInfo != null)
            {
                ShowStartDialog(wb);
            }
        }

        /// <summary>
        /// The start dialog's Start runs OnExDEGAStart; once it closes with a report, the task
        /// panes open.
        /// </summary>
        private void ShowStartDialog(Excel.Workbook wb)
        {
            Control.ExDEGADlg dlg = new Control.ExDEGADlg();
            if (dlg.ShowDialog() == true && CurrentReport != null)
            {
                OpenTaskPanes(wb);
            }
        }

        private void OnWorkbookActivate(Excel.Workbook wb)
        {
            activeWorkbook = wb;
            BaseReport report;
            reports.TryGetValue(wb, out report);
            CurrentReport = report;
            OpenReportInfo = report?.Info;
            foreach (var panes in taskPanes)
            {
                foreach (CustomTaskPane pane in panes.Value)
                {
                    pane.Visible = (panes.Key == wb);
                }
            }
        }

        /// <summary>
        /// Builds CurrentReport from OpenReportInfo; a report older than 2.0 is updated first.
        /// The start dialog runs this on a worker thread.
        /// </summary>
        public void OnExDEGAStart()
        {
            if (!OpenReportInfo.IsLUVCheck())
            {
                IReportUpdater updater = ReportFactory.Create(OpenReportInfo) as IReportUpdater;
                if (updater != null && updater.IsUpdateable())
                {
                    updater.UpdateReport();
                }
            }

            CurrentReport = ReportFactory.Create(OpenReportInfo);
            CurrentReport?.GenerateReportData();
            if (CurrentReport != null)
            {
                reports[OpenReportInfo.Workbook] = CurrentReport;
            }
        }

        private void OpenTaskPanes(Excel.Workbook wb)
        {
            CustomTaskPane analysis = CustomTaskPanes.Add(new TaskPane.GOAnalysisToolPane(), "ExDEGA");
            CustomTaskPane geneGroup = CustomTaskPanes.Add(new TaskPane.GeneGroupPane(), "Gene Group");
            analysis.Width = 400;
            geneGroup.Width = 255;
            analysis.Visible = true;
            geneGroup.Visible = true;
            taskPanes[wb] = new List<CustomTaskPane> { analysis, geneGroup };
        }

        /// <summary>
        /// The analysis pane of the active report; name is the sheet the caller shows, and each
        /// report workbook has one pane.
        /// </summary>
        public TaskPane.GOAnalysisToolPane GetAnalysisTool(string name)
        {
            return taskPanes[activeWorkbook][0].Control as TaskPane.GOAnalysisToolPane;
        }

        /// <summary>
        /// The gene-group pane of the active report, as GetAnalysisTool.
        /// </summary>
        public TaskPane.GeneGroupPane GetGOTool(string name)
        {
            return taskPanes[activeWorkbook][1].Control as TaskPane.GeneGroupPane;
        }

        #region VSTO generated code
        private void InternalStartup()
        {
            this.Startup += new EventHandler(ExDEGAAddIn_Startup);
            this.Shutdown += new EventHandler(ExDEGAAddIn_Shutdown);
        }
        #endregion
    }

    public static partial class Globals
    {
        public static ExDEGAAddIn ExDEGAAddIn { get; internal set; }
    }
}
