// Stand-in for Microsoft.Office.Interop.Excel.Range: one or more rectangular blocks of cells of an
// in-memory worksheet, with the reading, writing, searching, filtering and deleting the add-in
// does, so the add-in runs without Excel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public class Range : IEnumerable
    {
        // What Count and enumeration go by: cells, rows (Range.Rows) or columns (Range.Columns).
        private enum Unit
        {
            Cells,
            Rows,
            Columns
        }

        private readonly Worksheet sheet;
        private readonly List<CellArea> areas;
        private readonly Unit unit;

        internal Range(Worksheet sheet, CellArea area)
            : this(sheet, new List<CellArea> { area }, Unit.Cells)
        {
        }

        internal Range(Worksheet sheet, List<CellArea> areas)
            : this(sheet, areas, Unit.Cells)
        {
        }

        private Range(Worksheet sheet, List<CellArea> areas, Unit unit)
        {
            this.sheet = sheet;
            this.areas = areas;
            this.unit = unit;
        }

        /// <summary>
        /// Row of the top-left cell (of the first block), 1-based.
        /// </summary>
        public int Row
        {
            get { return First.Top; }
        }

        /// <summary>
        /// Column of the top-left cell (of the first block), 1-based.
        /// </summary>
        public int Column
        {
            get { return First.Left; }
        }

        /// <summary>
        /// The same cells counted and enumerated by row; Rows.Count is the first block's row count.
        /// </summary>
        public Range Rows
        {
            get { return new Range(sheet, areas, Unit.Rows); }
        }

        /// <summary>
        /// The same cells counted and enumerated by column.
        /// </summary>
        public Range Columns
        {
            get { return new Range(sheet, areas, Unit.Columns); }
        }

        public Range Cells
        {
            get { return unit == Unit.Cells ? this : new Range(sheet, areas, Unit.Cells); }
        }

        /// <summary>
        /// Number of cells of all blocks (rows or columns of the first block for Rows/Columns).
        /// </summary>
        public int Count
        {
            get
            {
                switch (unit)
                {
                    case Unit.Rows:
                        return First.RowCount;
                    case Unit.Columns:
                        return First.ColumnCount;
                    default:
                        return checked((int)areas.Sum(a => (long)a.RowCount * a.ColumnCount));
                }
            }
        }

        /// <summary>
        /// One cell, counted from this range's top-left cell ([1, 1] is that cell).
        /// </summary>
        public Range this[int RowIndex, int ColumnIndex]
        {
            get { return CellAt(Row + RowIndex - 1, Column + ColumnIndex - 1); }
        }

        /// <summary>
        /// The block spanning Cell1 and Cell2: each a Range, or an A1 address counted from this
        /// range's top-left cell ("A1:B2" alone in Cell1 works too). Two numbers give one cell,
        /// as this[int, int].
        /// </summary>
        public Range this[object Cell1, object Cell2]
        {
            get
            {
                if (Variant.IsNumber(Cell1) && Variant.IsNumber(Cell2))
                {
                    return this[Variant.ToInt(Cell1), Variant.ToInt(Cell2)];
                }

                CellArea first = AreaOf(Cell1);
                if (Variant.IsMissing(Cell2))
                {
                    return new Range(sheet, first);
                }
                CellArea second = AreaOf(Cell2);
                return new Range(sheet, new CellArea(
                    Math.Min(first.Top, second.Top),
                    Math.Min(first.Left, second.Left),
                    Math.Max(first.Bottom, second.Bottom),
                    Math.Max(first.Right, second.Right)));
            }
        }

        /// <summary>
        /// Get: null for an empty cell, the value for one cell, a 1-based object[rows, columns] for
        /// several cells (first block only, as Excel). Set: a single value goes into every cell; a
        /// two-dimensional array (any lower bounds) is written by position from the top-left cell
        /// of each block, cells beyond the array's size are left as they are.
        /// </summary>
        public dynamic Value2
        {
            get { return ReadValues(); }
            set { WriteValues((object)value); }
        }

        /// <summary>
        /// Reads as Value2.
        /// </summary>
        public dynamic Value
        {
            get { return ReadValues(); }
        }

        /// <summary>
        /// Reads as Value2; the data-type argument is ignored.
        /// </summary>
        public dynamic get_Value(object RangeValueDataType = null)
        {
            return ReadValues();
        }

        /// <summary>
        /// The whole columns of the first block.
        /// </summary>
        public Range EntireColumn
        {
            get { return new Range(sheet, new CellArea(1, First.Left, Worksheet.MaxRows, First.Right)); }
        }

        /// <summary>
        /// The whole rows of the first block.
        /// </summary>
        public Range EntireRow
        {
            get { return new Range(sheet, new CellArea(First.Top, 1, First.Bottom, Worksheet.MaxColumns)); }
        }

        /// <summary>
        /// Whether the rows of the range are hidden (get: true when all of them are). The stand-in
        /// hides rows only, so setting it on whole columns is not supported.
        /// </summary>
        public bool Hidden
        {
            get { return areas.All(a => Enumerable.Range(a.Top, a.RowCount).All(sheet.IsRowHidden)); }
            set
            {
                if (areas.Any(a => a.IsWholeColumns && !a.IsWholeRows))
                {
                    throw new NotSupportedException("The Excel stand-in hides rows, not columns.");
                }
                foreach (CellArea area in areas)
                {
                    for (int row = area.Top; row <= area.Bottom; row++)
                    {
                        sheet.SetRowHidden(row, value);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes whole columns (range.EntireColumn.Delete()), moving the cells on their right to
        /// the left. Other deletions are not supported by the stand-in.
        /// </summary>
        public object Delete(object Shift = null)
        {
            if (!areas.All(a => a.IsWholeColumns))
            {
                throw new NotSupportedException("The Excel stand-in deletes whole columns only (EntireColumn.Delete()).");
            }
            foreach (CellArea area in areas.OrderByDescending(a => a.Left))
            {
                sheet.DeleteColumns(area.Left, area.ColumnCount);
            }
            return true;
        }

        /// <summary>
        /// Searches the range by rows for a cell whose text equals (xlWhole) or contains (xlPart)
        /// What, ignoring case. The search starts after After (by default after the top-left cell,
        /// which is then checked last) and wraps around. A missing LookAt keeps the one of the
        /// previous Find, as Excel does (xlPart at first). Returns the cell, or null. The other
        /// arguments are accepted and ignored.
        /// </summary>
        public Range Find(object What, object After = null, object LookIn = null, object LookAt = null,
            object SearchOrder = null, object SearchDirection = null, object MatchCase = null,
            object MatchByte = null, object SearchFormat = null)
        {
            if (Variant.IsMissing(What))
            {
                throw Errors.Failed("Range.Find", "What is missing");
            }

            Application app = sheet.App;
            app.FindWhat = Variant.ToText(What);
            if (!Variant.IsMissing(LookAt))
            {
                app.FindLookAt = (XlLookAt)Variant.ToInt(LookAt);
            }
            return Search(app.FindWhat, app.FindLookAt, After);
        }

        /// <summary>
        /// Goes on with the previous Find (same What and LookAt) after After, wrapping around.
        /// </summary>
        public Range FindNext(object After = null)
        {
            Application app = sheet.App;
            if (app.FindWhat == null)
            {
                return null;
            }
            return Search(app.FindWhat, app.FindLookAt, After);
        }

        /// <summary>
        /// "$A$1" for one cell, "$A$1:$C$5" for a block (blocks joined with ","); RowAbsolute or
        /// ColumnAbsolute false drops the "$". External true puts "[Book]Sheet!" in front. Only the
        /// A1 style; RelativeTo is ignored.
        /// </summary>
        public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null,
            XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1, object External = null, object RelativeTo = null)
        {
            if (ReferenceStyle != XlReferenceStyle.xlA1)
            {
                throw new NotSupportedException("The Excel stand-in writes A1 addresses only.");
            }
            bool rowAbsolute = Variant.ToBool(RowAbsolute, true);
            bool columnAbsolute = Variant.ToBool(ColumnAbsolute, true);

            string address = string.Join(",", areas.Select(a => CellAddress.Format(a, rowAbsolute, columnAbsolute)));
            if (Variant.ToBool(External, false))
            {
                address = "[" + sheet.Workbook.Name + "]" + sheet.Name + "!" + address;
            }
            return address;
        }

        /// <summary>
        /// xlCellTypeVisible: the cells of the range on rows that are not hidden, one block per run
        /// of visible rows. Throws a COMException ("No cells were found.") when none is visible.
        /// </summary>
        public Range SpecialCells(XlCellType Type, object Value = null)
        {
            if (Type != XlCellType.xlCellTypeVisible)
            {
                throw new NotSupportedException("The Excel stand-in's SpecialCells knows xlCellTypeVisible only.");
            }

            List<CellArea> visible = new List<CellArea>();
            foreach (CellArea area in areas)
            {
                int runStart = 0;
                for (int row = area.Top; row <= area.Bottom + 1; row++)
                {
                    bool shown = row <= area.Bottom && !sheet.IsRowHidden(row);
                    if (shown && runStart == 0)
                    {
                        runStart = row;
                    }
                    else if (!shown && runStart != 0)
                    {
                        visible.Add(new CellArea(runStart, area.Left, row - 1, area.Right));
                        runStart = 0;
                    }
                }
            }

            if (visible.Count == 0)
            {
                throw Errors.NoCells();
            }
            return new Range(sheet, visible);
        }

        /// <summary>
        /// Filters the rows of the range (first block); its first row is the header. Each row below
        /// is shown when its cell in column Field (1-based within the range) passes the criterion
        /// and every other column's criterion set before on the same range, and hidden otherwise.
        /// Criteria: with xlFilterValues, Criteria1 is an array of accepted values (exact text,
        /// ignoring case; an empty array hides every row); otherwise Criteria1 is "x" or "=x",
        /// "&lt;&gt;x", "&gt;n", "&lt;n", "&gt;=n" or "&lt;=n", combined with Criteria2 by xlAnd or
        /// xlOr. A missing Criteria1 clears the column's criterion; a missing Field clears them all
        /// and shows every row of the range. A filter on another range replaces the sheet's filter
        /// (every hidden row of the sheet is shown first, as with AutoFilterMode = false).
        /// </summary>
        public object AutoFilter(object Field = null, object Criteria1 = null,
            XlAutoFilterOperator Operator = XlAutoFilterOperator.xlAnd, object Criteria2 = null,
            object VisibleDropDown = null)
        {
            CellArea area = First;
            SheetFilter filter = sheet.Filter;
            if (filter == null || !filter.Area.SameAs(area))
            {
                sheet.AutoFilterMode = false;
                filter = new SheetFilter(area);
                sheet.Filter = filter;
            }

            if (Variant.IsMissing(Field))
            {
                filter.ClearAll();
            }
            else
            {
                int field = Variant.ToInt(Field);
                if (field < 1 || field > area.ColumnCount)
                {
                    throw Errors.Failed("Range.AutoFilter", "Field " + field + " is outside the range");
                }
                if (Variant.IsMissing(Criteria1))
                {
                    filter.ClearCriterion(field);
                }
                else
                {
                    filter.SetCriterion(field, SheetFilter.Build(Criteria1, Operator, Criteria2));
                }
            }

            filter.Apply(sheet);
            return true;
        }

        /// <summary>
        /// Cell by cell (rows, then columns, block by block); by row for Rows, by column for
        /// Columns.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (CellArea area in areas)
            {
                if (unit == Unit.Rows)
                {
                    for (int row = area.Top; row <= area.Bottom; row++)
                    {
                        yield return new Range(sheet, new CellArea(row, area.Left, row, area.Right));
                    }
                }
                else if (unit == Unit.Columns)
                {
                    for (int column = area.Left; column <= area.Right; column++)
                    {
                        yield return new Range(sheet, new CellArea(area.Top, column, area.Bottom, column));
                    }
                }
                else
                {
                    for (int row = area.Top; row <= area.Bottom; row++)
                    {
                        for (int column = area.Left; column <= area.Right; column++)
                        {
                            yield return new Range(sheet, new CellArea(row, column, row, column));
                        }
                    }
                }
            }
        }

        private CellArea First
        {
            get { return areas[0]; }
        }

        private Range CellAt(int row, int column)
        {
            if (row < 1 || row > Worksheet.MaxRows || column < 1 || column > Worksheet.MaxColumns)
            {
                throw Errors.Failed("Range.Item", "cell (" + row + ", " + column + ") is outside the sheet");
            }
            return new Range(sheet, new CellArea(row, column, row, column));
        }

        private CellArea AreaOf(object cell)
        {
            Range range = cell as Range;
            if (range != null)
            {
                return range.First;
            }

            string address = cell as string;
            if (address == null)
            {
                throw Errors.Failed("Range", "a cell must be a Range or an A1 address");
            }
            CellArea relative = CellAddress.Parse(address);
            CellArea area = new CellArea(
                relative.Top + Row - 1, relative.Left + Column - 1,
                relative.Bottom + Row - 1, relative.Right + Column - 1);
            CellAt(area.Bottom, area.Right);
            return area;
        }

        private object ReadValues()
        {
            CellArea area = First;
            if (area.RowCount == 1 && area.ColumnCount == 1)
            {
                return sheet.GetCell(area.Top, area.Left);
            }

            object[,] values = (object[,])Array.CreateInstance(typeof(object),
                new[] { area.RowCount, area.ColumnCount }, new[] { 1, 1 });
            for (int row = area.Top; row <= area.Bottom; row++)
            {
                for (int column = area.Left; column <= area.Right; column++)
                {
                    values[row - area.Top + 1, column - area.Left + 1] = sheet.GetCell(row, column);
                }
            }
            return values;
        }

        private void WriteValues(object value)
        {
            Array array = value as Array;
            foreach (CellArea area in areas)
            {
                if (array != null && array.Rank == 2)
                {
                    int rows = Math.Min(area.RowCount, array.GetLength(0));
                    int columns = Math.Min(area.ColumnCount, array.GetLength(1));
                    for (int i = 0; i < rows; i++)
                    {
                        for (int j = 0; j < columns; j++)
                        {
                            object item = array.GetValue(array.GetLowerBound(0) + i, array.GetLowerBound(1) + j);
                            sheet.SetCell(area.Top + i, area.Left + j, item);
                        }
                    }
                }
                else if (array != null && array.Rank == 1)
                {
                    // A one-dimensional array fills a row, as in Excel.
                    for (int row = area.Top; row <= area.Bottom; row++)
                    {
                        int columns = Math.Min(area.ColumnCount, array.Length);
                        for (int j = 0; j < columns; j++)
                        {
                            sheet.SetCell(row, area.Left + j, array.GetValue(array.GetLowerBound(0) + j));
                        }
                    }
                }
                else
                {
                    for (int row = area.Top; row <= area.Bottom; row++)
                    {
                        for (int column = area.Left; column <= area.Right; column++)
                        {
                            sheet.SetCell(row, column, value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Excel's order: the cells after After in its block, the following blocks, then from the
        /// start round to After itself.
        /// </summary>
        private Range Search(string what, XlLookAt lookAt, object after)
        {
            int start = 0;
            int afterRow = First.Top;
            int afterColumn = First.Left;
            if (!Variant.IsMissing(after))
            {
                Range cell = after as Range;
                if (cell == null)
                {
                    throw Errors.Failed("Range.Find", "After must be a cell");
                }
                afterRow = cell.Row;
                afterColumn = cell.Column;
                start = areas.FindIndex(a => a.Contains(afterRow, afterColumn));
                if (start < 0)
                {
                    throw Errors.Failed("Range.Find", "After is not inside the range");
                }
            }

            for (int k = 0; k <= areas.Count; k++)
            {
                CellArea area = areas[(start + k) % areas.Count];
                Range found;
                if (k == 0)
                {
                    found = SearchArea(area, what, lookAt, afterRow, afterColumn, area.Bottom, area.Right);
                }
                else if (k == areas.Count)
                {
                    found = SearchArea(area, what, lookAt, area.Top, area.Left - 1, afterRow, afterColumn);
                }
                else
                {
                    found = SearchArea(area, what, lookAt, area.Top, area.Left - 1, area.Bottom, area.Right);
                }
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The first matching cell of the block after (fromRow, fromColumn) and up to
        /// (toRow, toColumn), in row order.
        /// </summary>
        private Range SearchArea(CellArea area, string what, XlLookAt lookAt,
            int fromRow, int fromColumn, int toRow, int toColumn)
        {
            // The text of a number holds only these characters ("-1.5E-05", "NaN", "Infinity"), so
            // numbers need no look when What has another one.
            bool numbersMayMatch = what.All(ch => "0123456789.-+EeNnAaIiFfTtYy".IndexOf(ch) >= 0);

            int lastRow = Math.Min(toRow, sheet.LastRow);
            for (int row = fromRow; row <= lastRow; row++)
            {
                foreach (KeyValuePair<int, object> cell in sheet.CellsOfRow(row))
                {
                    int column = cell.Key;
                    if (column < area.Left || (row == fromRow && column <= fromColumn))
                    {
                        continue;
                    }
                    if (column > area.Right || (row == toRow && column > toColumn))
                    {
                        break;
                    }
                    if (cell.Value is double && !numbersMayMatch)
                    {
                        continue;
                    }
                    if (Matches(Variant.ToText(cell.Value), what, lookAt))
                    {
                        return new Range(sheet, new CellArea(row, column, row, column));
                    }
                }
            }
            return null;
        }

        private static bool Matches(string text, string what, XlLookAt lookAt)
        {
            if (lookAt == XlLookAt.xlWhole)
            {
                return string.Equals(text, what, StringComparison.OrdinalIgnoreCase);
            }
            return text.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
