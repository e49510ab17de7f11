// Stand-in for Microsoft.Office.Interop.Excel.Application: an in-memory Excel session holding the
// open workbooks, the active workbook and window, and the workbook events, so the add-in runs
// without Excel.
namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);

    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);

    public class Application
    {
        private readonly Window window;

        public Application()
        {
            Workbooks = new Workbooks(this);
            window = new Window();
            ScreenUpdating = true;
            FindLookAt = XlLookAt.xlPart;
        }

        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;

        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;

        public Workbooks Workbooks { get; }

        /// <summary>
        /// Null when no workbook is open.
        /// </summary>
        public Workbook ActiveWorkbook { get; internal set; }

        /// <summary>
        /// The sheets of the active workbook; null when no workbook is open.
        /// </summary>
        public Sheets Worksheets
        {
            get { return ActiveWorkbook == null ? null : ActiveWorkbook.Worksheets; }
        }

        public Worksheet ActiveSheet
        {
            get { return ActiveWorkbook == null ? null : ActiveWorkbook.ActiveSheet; }
        }

        /// <summary>
        /// Null when no workbook is open, as in Excel.
        /// </summary>
        public Window ActiveWindow
        {
            get { return ActiveWorkbook == null ? null : window; }
        }

        /// <summary>
        /// Kept only so it can be read back; the stand-in draws nothing.
        /// </summary>
        public bool ScreenUpdating { get; set; }

        /// <summary>
        /// Closes every workbook without raising events.
        /// </summary>
        public void Quit()
        {
            Workbooks.RemoveAll();
            ActiveWorkbook = null;
        }

        // Excel keeps the settings of the last Find for the next Find (LookAt) and for FindNext.
        internal string FindWhat { get; set; }

        internal XlLookAt FindLookAt { get; set; }

        internal void RaiseWorkbookOpen(Workbook workbook)
        {
            WorkbookOpen?.Invoke(workbook);
        }

        internal void RaiseWorkbookActivate(Workbook workbook)
        {
            WorkbookActivate?.Invoke(workbook);
        }
    }

    /// <summary>
    /// Stands in for an Excel window; the add-in uses only the type (to look for a dialog owner).
    /// </summary>
    public class Window
    {
        internal Window()
        {
        }
    }
}
