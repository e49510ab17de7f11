// Part of the stand-in for Microsoft.Office.Interop.Excel: the autofilter of an in-memory sheet
// (its range, the criterion of each filtered column, and the hiding of the rows that fail), so
// the add-in runs without Excel.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    internal class SheetFilter
    {
        // Field (1-based column within the range) -> test of a cell value.
        private readonly Dictionary<int, Func<object, bool>> criteria = new Dictionary<int, Func<object, bool>>();

        public SheetFilter(CellArea area)
        {
            Area = area;
        }

        /// <summary>
        /// The filtered block; its first row holds the headers.
        /// </summary>
        public CellArea Area { get; private set; }

        public void SetCriterion(int field, Func<object, bool> test)
        {
            criteria[field] = test;
        }

        public void ClearCriterion(int field)
        {
            criteria.Remove(field);
        }

        public void ClearAll()
        {
            criteria.Clear();
        }

        /// <summary>
        /// Shows each row below the header that passes every column's criterion and hides the
        /// others, as Excel does when several columns are filtered.
        /// </summary>
        public void Apply(Worksheet sheet)
        {
            for (int row = Area.Top + 1; row <= Area.Bottom; row++)
            {
                bool visible = true;
                foreach (KeyValuePair<int, Func<object, bool>> criterion in criteria)
                {
                    if (!criterion.Value(sheet.GetCell(row, Area.Left + criterion.Key - 1)))
                    {
                        visible = false;
                        break;
                    }
                }
                sheet.SetRowHidden(row, !visible);
            }
        }

        /// <summary>
        /// Keeps the filter on the same data when whole columns are deleted; false when every
        /// column of the filter is gone.
        /// </summary>
        public bool ColumnsDeleted(int first, int count)
        {
            int last = first + count - 1;
            Func<int, int> moved = column => column < first ? column : column - count;

            int left = moved(Area.Left >= first && Area.Left <= last ? last + 1 : Area.Left);
            int right = moved(Area.Right >= first && Area.Right <= last ? first - 1 : Area.Right);
            if (right < left)
            {
                return false;
            }

            Dictionary<int, Func<object, bool>> kept = new Dictionary<int, Func<object, bool>>();
            foreach (KeyValuePair<int, Func<object, bool>> criterion in criteria)
            {
                int column = Area.Left + criterion.Key - 1;
                if (column < first || column > last)
                {
                    kept.Add(moved(column) - left + 1, criterion.Value);
                }
            }

            Area = new CellArea(Area.Top, left, Area.Bottom, right);
            criteria.Clear();
            foreach (KeyValuePair<int, Func<object, bool>> criterion in kept)
            {
                criteria.Add(criterion.Key, criterion.Value);
            }
            return true;
        }

        /// <summary>
        /// The test for one column: with xlFilterValues Criteria1 is the list of accepted values;
        /// otherwise Criteria1 (and Criteria2, joined with xlAnd or xlOr) is "x" or "=x" (equal),
        /// "&lt;&gt;x" (not equal), or "&gt;n", "&lt;n", "&gt;=n", "&lt;=n" (compare).
        /// </summary>
        public static Func<object, bool> Build(object criteria1, XlAutoFilterOperator op, object criteria2)
        {
            if (op == XlAutoFilterOperator.xlFilterValues || (criteria1 is Array && !(criteria1 is string)))
            {
                Array values = criteria1 as Array;
                if (values == null)
                {
                    values = new object[] { criteria1 };
                }
                HashSet<string> accepted = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (object value in values)
                {
                    accepted.Add(Variant.ToText(value));
                }
                return cell => accepted.Contains(Variant.ToText(cell));
            }

            Func<object, bool> first = Comparison(Variant.ToText(criteria1));
            if (Variant.IsMissing(criteria2))
            {
                return first;
            }

            Func<object, bool> second = Comparison(Variant.ToText(criteria2));
            switch (op)
            {
                case XlAutoFilterOperator.xlAnd:
                    return cell => first(cell) && second(cell);
                case XlAutoFilterOperator.xlOr:
                    return cell => first(cell) || second(cell);
                default:
                    throw new NotSupportedException("The Excel stand-in's AutoFilter knows xlAnd, xlOr and xlFilterValues only.");
            }
        }

        private static Func<object, bool> Comparison(string criterion)
        {
            string[] operators = { "<>", ">=", "<=", "=", ">", "<" };
            string op = operators.FirstOrDefault(o => criterion.StartsWith(o, StringComparison.Ordinal)) ?? "=";
            string operand = criterion.StartsWith(op, StringComparison.Ordinal) ? criterion.Substring(op.Length) : criterion;

            double number;
            bool numeric = double.TryParse(operand, NumberStyles.Float, CultureInfo.InvariantCulture, out number);

            switch (op)
            {
                case "=":
                    return cell => IsEqual(cell, operand, numeric, number);
                case "<>":
                    return cell => !IsEqual(cell, operand, numeric, number);
                default:
                    return cell => Compare(cell, operand, numeric, number, op);
            }
        }

        private static bool IsEqual(object cell, string operand, bool numeric, double number)
        {
            double value;
            if (numeric && Variant.TryNumber(cell, out value))
            {
                return value == number;
            }
            return string.Equals(Variant.ToText(cell), operand, StringComparison.OrdinalIgnoreCase);
        }

        private static bool Compare(object cell, string operand, bool numeric, double number, string op)
        {
            int order;
            if (numeric)
            {
                double value;
                if (!Variant.TryNumber(cell, out value))
                {
                    return false;
                }
                order = value.CompareTo(number);
            }
            else
            {
                if (cell == null)
                {
                    return false;
                }
                order = string.Compare(Variant.ToText(cell), operand, StringComparison.OrdinalIgnoreCase);
            }

            switch (op)
            {
                case ">":
                    return order > 0;
                case "<":
                    return order < 0;
                case ">=":
                    return order >= 0;
                default:
                    return order <= 0;
            }
        }
    }
}
