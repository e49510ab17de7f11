// Stand-in for Microsoft.Office.Interop.Excel._Worksheet and Worksheet: an in-memory sheet (sparse
// cells, hidden rows, custom properties, the autofilter), so the add-in runs without Excel.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Worksheet
    {
        Range get_Range(object Cell1, object Cell2 = null);
    }

    public class Worksheet : _Worksheet
    {
        internal const int MaxRows = 1048576;
        internal const int MaxColumns = 16384;

        private static readonly KeyValuePair<int, object>[] NoCells = new KeyValuePair<int, object>[0];

        private readonly Workbook workbook;
        private string name;

        // rows[r - 1] holds the non-empty cells of row r by column, or null.
        private readonly List<SortedDictionary<int, object>> rows = new List<SortedDictionary<int, object>>();
        private readonly HashSet<int> hiddenRows = new HashSet<int>();
        private int lastRow;
        private int lastColumn;
        private bool lastStale;

        internal Worksheet(Workbook workbook, string name)
        {
            this.workbook = workbook;
            this.name = name;
            CustomProperties = new CustomProperties();
            Visible = XlSheetVisibility.xlSheetVisible;
        }

        /// <summary>
        /// Setting a name another sheet of the workbook has throws, as in Excel.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw Errors.Failed("Worksheet.Name", "empty name");
                }
                Worksheet other = workbook.Worksheets.Find(value);
                if (other != null && other != this)
                {
                    throw Errors.Failed("Worksheet.Name", "a sheet named " + value + " exists");
                }
                name = value;
            }
        }

        /// <summary>
        /// 1-based position in the workbook; 0 once deleted.
        /// </summary>
        public int Index
        {
            get { return workbook.Worksheets.IndexOf(this) + 1; }
        }

        public CustomProperties CustomProperties { get; }

        public XlSheetVisibility Visible { get; set; }

        /// <summary>
        /// All cells of the sheet; Cells[row, column] is one cell.
        /// </summary>
        public Range Cells
        {
            get { return new Range(this, new CellArea(1, 1, MaxRows, MaxColumns)); }
        }

        /// <summary>
        /// Range[cell1, cell2] is the block spanning two cells (Ranges or A1 addresses).
        /// </summary>
        public Range Range
        {
            get { return Cells; }
        }

        public Range get_Range(object Cell1, object Cell2 = null)
        {
            return Cells[Cell1, Cell2];
        }

        /// <summary>
        /// From A1 to the last row and column holding a value; A1 on an empty sheet.
        /// </summary>
        public Range UsedRange
        {
            get
            {
                RefreshLast();
                return new Range(this, new CellArea(1, 1, Math.Max(1, lastRow), Math.Max(1, lastColumn)));
            }
        }

        /// <summary>
        /// True while an autofilter is on. Setting false removes the filter and shows every hidden
        /// row of the sheet.
        /// </summary>
        public bool AutoFilterMode
        {
            get { return Filter != null; }
            set
            {
                if (!value)
                {
                    Filter = null;
                    hiddenRows.Clear();
                }
            }
        }

        /// <summary>
        /// Removes the sheet from its workbook.
        /// </summary>
        public void Delete()
        {
            workbook.Worksheets.Remove(this);
        }

        internal Application App
        {
            get { return workbook.App; }
        }

        internal Workbook Workbook
        {
            get { return workbook; }
        }

        internal SheetFilter Filter { get; set; }

        internal object GetCell(int row, int column)
        {
            if (row < 1 || row > rows.Count || rows[row - 1] == null)
            {
                return null;
            }
            object value;
            return rows[row - 1].TryGetValue(column, out value) ? value : null;
        }

        internal void SetCell(int row, int column, object value)
        {
            value = Variant.ToCellValue(value);
            if (value == null)
            {
                if (row <= rows.Count && rows[row - 1] != null && rows[row - 1].Remove(column))
                {
                    lastStale = true;
                }
                return;
            }

            while (rows.Count < row)
            {
                rows.Add(null);
            }
            if (rows[row - 1] == null)
            {
                rows[row - 1] = new SortedDictionary<int, object>();
            }
            rows[row - 1][column] = value;
            lastRow = Math.Max(lastRow, row);
            lastColumn = Math.Max(lastColumn, column);
        }

        /// <summary>
        /// The non-empty cells of a row, by column, left to right.
        /// </summary>
        internal IEnumerable<KeyValuePair<int, object>> CellsOfRow(int row)
        {
            if (row < 1 || row > rows.Count || rows[row - 1] == null)
            {
                return NoCells;
            }
            return rows[row - 1];
        }

        internal int LastRow
        {
            get
            {
                RefreshLast();
                return lastRow;
            }
        }

        internal bool IsRowHidden(int row)
        {
            return hiddenRows.Contains(row);
        }

        internal void SetRowHidden(int row, bool hidden)
        {
            if (hidden)
            {
                hiddenRows.Add(row);
            }
            else
            {
                hiddenRows.Remove(row);
            }
        }

        /// <summary>
        /// Deletes whole columns, moving the cells to their right left by count.
        /// </summary>
        internal void DeleteColumns(int first, int count)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i] == null)
                {
                    continue;
                }
                SortedDictionary<int, object> moved = new SortedDictionary<int, object>();
                foreach (KeyValuePair<int, object> cell in rows[i])
                {
                    if (cell.Key < first)
                    {
                        moved.Add(cell.Key, cell.Value);
                    }
                    else if (cell.Key >= first + count)
                    {
                        moved.Add(cell.Key - count, cell.Value);
                    }
                }
                rows[i] = moved;
            }
            lastStale = true;
            if (Filter != null && !Filter.ColumnsDeleted(first, count))
            {
                Filter = null;
            }
        }

        private void RefreshLast()
        {
            if (!lastStale)
            {
                return;
            }
            lastRow = 0;
            lastColumn = 0;
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i] != null && rows[i].Count > 0)
                {
                    lastRow = i + 1;
                    lastColumn = Math.Max(lastColumn, rows[i].Keys.Last());
                }
            }
            lastStale = false;
        }
    }
}
