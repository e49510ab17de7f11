// Stand-in for Microsoft.Office.Interop.Excel.Workbooks: the collection of workbooks open in the
// in-memory Application (new empty ones, and ones read from the stand-in's plain text form), so
// the add-in runs without Excel.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbooks : IEnumerable
    {
        private readonly Application application;
        private readonly List<Workbook> list = new List<Workbook>();
        private int bookCounter;

        internal Workbooks(Application application)
        {
            this.application = application;
        }

        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// By 1-based position or by name.
        /// </summary>
        public Workbook this[object Index]
        {
            get
            {
                string name = Index as string;
                if (name != null)
                {
                    Workbook found = list.Find(w => string.Equals(w.Name, name, System.StringComparison.OrdinalIgnoreCase));
                    if (found == null)
                    {
                        throw Errors.Failed("Workbooks.Item", "no workbook named " + name);
                    }
                    return found;
                }

                int position = Variant.ToInt(Index);
                if (position < 1 || position > list.Count)
                {
                    throw Errors.Failed("Workbooks.Item", "no workbook at " + position);
                }
                return list[position - 1];
            }
        }

        /// <summary>
        /// A new workbook "BookN" with one empty sheet "Sheet1"; it becomes the active workbook.
        /// </summary>
        public Workbook Add(object Template = null)
        {
            bookCounter++;
            string name = "Book" + bookCounter;
            Workbook workbook = new Workbook(application, name, name);
            workbook.Worksheets.Add();
            list.Add(workbook);
            workbook.Activate();
            return workbook;
        }

        /// <summary>
        /// Reads a workbook saved in the stand-in's plain text form (see WorkbookFile), makes it
        /// active, raises WorkbookOpen and then WorkbookActivate, and returns it.
        /// </summary>
        public Workbook Open(string Filename)
        {
            string fullName = Path.GetFullPath(Filename);
            Workbook workbook = new Workbook(application, Path.GetFileName(fullName), fullName);
            WorkbookFile.Read(workbook, fullName);
            list.Add(workbook);
            application.ActiveWorkbook = workbook;
            application.RaiseWorkbookOpen(workbook);
            application.RaiseWorkbookActivate(workbook);
            return workbook;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Workbook>(list).GetEnumerator();
        }

        internal void Remove(Workbook workbook)
        {
            list.Remove(workbook);
        }

        internal void RemoveAll()
        {
            list.Clear();
        }

        internal Workbook Last
        {
            get { return list.Count == 0 ? null : list[list.Count - 1]; }
        }
    }
}
