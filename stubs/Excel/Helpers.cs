// Part of the stand-in for Microsoft.Office.Interop.Excel: small helpers shared by the in-memory
// model (rectangular cell areas, A1 addresses, and the handling of variant arguments such as
// Type.Missing), so the add-in runs without Excel.
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// A rectangle of cells, 1-based and inclusive on both ends.
    /// </summary>
    internal struct CellArea
    {
        public CellArea(int top, int left, int bottom, int right)
        {
            Top = Math.Min(top, bottom);
            Left = Math.Min(left, right);
            Bottom = Math.Max(top, bottom);
            Right = Math.Max(left, right);
        }

        public int Top { get; }
        public int Left { get; }
        public int Bottom { get; }
        public int Right { get; }

        public int RowCount
        {
            get { return Bottom - Top + 1; }
        }

        public int ColumnCount
        {
            get { return Right - Left + 1; }
        }

        public bool IsWholeColumns
        {
            get { return Top == 1 && Bottom == Worksheet.MaxRows; }
        }

        public bool IsWholeRows
        {
            get { return Left == 1 && Right == Worksheet.MaxColumns; }
        }

        public bool Contains(int row, int column)
        {
            return row >= Top && row <= Bottom && column >= Left && column <= Right;
        }

        public bool SameAs(CellArea other)
        {
            return Top == other.Top && Left == other.Left && Bottom == other.Bottom && Right == other.Right;
        }
    }

    /// <summary>
    /// A1-style addresses: column letters, parsing "A1", "$B$2" and "A1:C5", and formatting.
    /// </summary>
    internal static class CellAddress
    {
        public static string ColumnName(int column)
        {
            string name = string.Empty;
            while (column > 0)
            {
                int digit = (column - 1) % 26;
                name = (char)('A' + digit) + name;
                column = (column - digit - 1) / 26;
            }
            return name;
        }

        public static CellArea Parse(string address)
        {
            string[] parts = address.Split(':');
            if (parts.Length > 2)
            {
                throw Errors.Failed("Range", "bad address " + address);
            }

            int row1;
            int column1;
            ParseCell(parts[0], out row1, out column1);
            if (parts.Length == 1)
            {
                return new CellArea(row1, column1, row1, column1);
            }

            int row2;
            int column2;
            ParseCell(parts[1], out row2, out column2);
            return new CellArea(row1, column1, row2, column2);
        }

        private static void ParseCell(string text, out int row, out int column)
        {
            string cell = text.Replace("$", string.Empty).Trim().ToUpperInvariant();
            int index = 0;
            column = 0;
            while (index < cell.Length && cell[index] >= 'A' && cell[index] <= 'Z')
            {
                column = column * 26 + (cell[index] - 'A' + 1);
                index++;
            }

            if (column == 0 || index == cell.Length
                || !int.TryParse(cell.Substring(index), NumberStyles.None, CultureInfo.InvariantCulture, out row))
            {
                throw Errors.Failed("Range", "bad address " + text);
            }
        }

        public static string Format(CellArea area, bool rowAbsolute, bool columnAbsolute)
        {
            string r = rowAbsolute ? "$" : string.Empty;
            string c = columnAbsolute ? "$" : string.Empty;

            if (area.IsWholeColumns && !area.IsWholeRows)
            {
                return c + ColumnName(area.Left) + ":" + c + ColumnName(area.Right);
            }
            if (area.IsWholeRows && !area.IsWholeColumns)
            {
                return r + area.Top + ":" + r + area.Bottom;
            }

            string first = c + ColumnName(area.Left) + r + area.Top;
            if (area.RowCount == 1 && area.ColumnCount == 1)
            {
                return first;
            }
            return first + ":" + c + ColumnName(area.Right) + r + area.Bottom;
        }
    }

    /// <summary>
    /// Reading the loosely typed (variant) arguments and values Excel passes around.
    /// </summary>
    internal static class Variant
    {
        public static bool IsMissing(object value)
        {
            return value == null || value is Missing;
        }

        public static bool IsNumber(object value)
        {
            return value is double || value is float || value is decimal || value is int || value is long
                || value is short || value is byte || value is sbyte || value is uint || value is ulong
                || value is ushort;
        }

        public static int ToInt(object value)
        {
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public static bool ToBool(object value, bool whenMissing)
        {
            return IsMissing(value) ? whenMissing : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The text of a cell value as Find and AutoFilter compare it.
        /// </summary>
        public static string ToText(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value is bool)
            {
                return (bool)value ? "TRUE" : "FALSE";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A number stored in the cell, or text that reads as a number.
        /// </summary>
        public static bool TryNumber(object value, out double number)
        {
            if (IsNumber(value))
            {
                number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                return true;
            }
            string text = value as string;
            if (text != null)
            {
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            }
            number = 0;
            return false;
        }

        /// <summary>
        /// What a cell keeps when it is given a value: nothing for null, DBNull and "", a double for
        /// any number (Excel keeps every number as a double), the value itself otherwise.
        /// </summary>
        public static object ToCellValue(object value)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            string text = value as string;
            if (text != null)
            {
                return text.Length == 0 ? null : text;
            }
            if (IsNumber(value))
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            return value;
        }
    }

    /// <summary>
    /// The errors Excel raises, as COMExceptions with Excel's usual HRESULT.
    /// </summary>
    internal static class Errors
    {
        private const int ExcelError = unchecked((int)0x800A03EC);

        public static COMException Failed(string member, string detail)
        {
            return new COMException(member + " failed: " + detail, ExcelError);
        }

        public static COMException NoCells()
        {
            return new COMException("No cells were found.", ExcelError);
        }
    }
}
