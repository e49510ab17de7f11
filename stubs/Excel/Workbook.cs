// Stand-in for Microsoft.Office.Interop.Excel.Workbook: an in-memory workbook (its sheets, active
// sheet and document properties), so the add-in runs without Excel.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbook
    {
        internal Workbook(Application application, string name, string fullName)
        {
            App = application;
            Name = name;
            FullName = fullName;
            Worksheets = new Sheets(this);
            BuiltinDocumentProperties = new DocumentProperties(true);
            CustomDocumentProperties = new DocumentProperties(false);
        }

        public string Name { get; }

        /// <summary>
        /// The full path of a workbook read from a file; the name of a new one.
        /// </summary>
        public string FullName { get; }

        public Sheets Worksheets { get; }

        public Worksheet ActiveSheet { get; internal set; }

        public DocumentProperties BuiltinDocumentProperties { get; }

        public DocumentProperties CustomDocumentProperties { get; }

        /// <summary>
        /// Makes this the active workbook and raises Application.WorkbookActivate (not when it is
        /// active already).
        /// </summary>
        public void Activate()
        {
            if (App.ActiveWorkbook == this)
            {
                return;
            }
            App.ActiveWorkbook = this;
            App.RaiseWorkbookActivate(this);
        }

        /// <summary>
        /// Closes without saving; the last workbook still open becomes the active one.
        /// </summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            App.Workbooks.Remove(this);
            if (App.ActiveWorkbook == this)
            {
                App.ActiveWorkbook = null;
                Workbook next = App.Workbooks.Last;
                if (next != null)
                {
                    next.Activate();
                }
            }
        }

        internal Application App { get; }
    }
}
