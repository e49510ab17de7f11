// Stand-in for Microsoft.Office.Interop.Excel.Sheets: the worksheets of an in-memory workbook, in
// order, so the add-in runs without Excel.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class Sheets : IEnumerable
    {
        private readonly Workbook workbook;
        private readonly List<Worksheet> list = new List<Worksheet>();
        private int sheetCounter;

        internal Sheets(Workbook workbook)
        {
            this.workbook = workbook;
        }

        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// By 1-based position or by name (names compare without case, as in Excel).
        /// </summary>
        public Worksheet this[object Index]
        {
            get
            {
                string name = Index as string;
                if (name != null)
                {
                    Worksheet found = Find(name);
                    if (found == null)
                    {
                        throw Errors.Failed("Sheets.Item", "no sheet named " + name);
                    }
                    return found;
                }

                int position = Variant.ToInt(Index);
                if (position < 1 || position > list.Count)
                {
                    throw Errors.Failed("Sheets.Item", "no sheet at " + position);
                }
                return list[position - 1];
            }
        }

        /// <summary>
        /// Adds Count (default 1) new sheets named "SheetN" before Before, after After, or, with
        /// both missing, before the active sheet (at the end when there is none). The last one
        /// added becomes the active sheet and is returned.
        /// </summary>
        public Worksheet Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            int count = Variant.IsMissing(Count) ? 1 : Variant.ToInt(Count);

            int position;
            if (!Variant.IsMissing(Before))
            {
                position = IndexOfSheet(Before);
            }
            else if (!Variant.IsMissing(After))
            {
                position = IndexOfSheet(After) + 1;
            }
            else
            {
                position = workbook.ActiveSheet == null ? list.Count : list.IndexOf(workbook.ActiveSheet);
            }

            Worksheet added = null;
            for (int i = 0; i < count; i++)
            {
                added = new Worksheet(workbook, NextSheetName());
                list.Insert(position + i, added);
            }
            workbook.ActiveSheet = added;
            return added;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Worksheet>(list).GetEnumerator();
        }

        /// <summary>
        /// Appends a sheet with the given name (used when a workbook is read); the first one added
        /// becomes the active sheet.
        /// </summary>
        internal Worksheet AddLast(string name)
        {
            Worksheet sheet = new Worksheet(workbook, name);
            list.Add(sheet);
            if (workbook.ActiveSheet == null)
            {
                workbook.ActiveSheet = sheet;
            }
            return sheet;
        }

        internal Worksheet Find(string name)
        {
            return list.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal int IndexOf(Worksheet sheet)
        {
            return list.IndexOf(sheet);
        }

        internal void Remove(Worksheet sheet)
        {
            int index = list.IndexOf(sheet);
            if (index < 0)
            {
                return;
            }
            list.RemoveAt(index);
            if (workbook.ActiveSheet == sheet)
            {
                workbook.ActiveSheet = list.Count == 0 ? null : list[Math.Min(index, list.Count - 1)];
            }
        }

        private int IndexOfSheet(object sheet)
        {
            int index = list.IndexOf(sheet as Worksheet);
            if (index < 0)
            {
                throw Errors.Failed("Sheets.Add", "Before/After is not a sheet of this workbook");
            }
            return index;
        }

        private string NextSheetName()
        {
            string name;
            do
            {
                sheetCounter++;
                name = "Sheet" + sheetCounter;
            }
            while (Find(name) != null);
            return name;
        }
    }
}
