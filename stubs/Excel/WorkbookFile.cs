// Part of the stand-in for Microsoft.Office.Interop.Excel: reads a workbook from the stand-in's
// plain text form (in place of an .xlsx file), so the add-in runs without Excel.
//
// The form (UTF-8): "[sheet] NAME" starts a sheet; "@NAME=VALUE" adds a custom property to the
// current sheet (split at the first '='); "#..." is a comment; an empty line is skipped; any other
// line is the next row of cells, tab-separated, from row 1 down. An empty field is an empty cell;
// a field that reads as a number in the invariant culture is stored as a double, any other as text.
using System.Globalization;
using System.IO;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
    internal static class WorkbookFile
    {
        public static void Read(Workbook workbook, string path)
        {
            Worksheet sheet = null;
            int row = 0;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[sheet]"))
                {
                    sheet = workbook.Worksheets.AddLast(line.Substring("[sheet]".Length).Trim());
                    row = 0;
                    continue;
                }
                if (sheet == null)
                {
                    sheet = workbook.Worksheets.AddLast("Sheet1");
                }
                if (line.StartsWith("@"))
                {
                    int equals = line.IndexOf('=');
                    string name = equals < 0 ? line.Substring(1) : line.Substring(1, equals - 1);
                    string value = equals < 0 ? string.Empty : line.Substring(equals + 1);
                    sheet.CustomProperties.Set(name, value);
                    continue;
                }
                row++;
                string[] fields = line.Split('\t');
                for (int column = 1; column <= fields.Length; column++)
                {
                    sheet.SetCell(row, column, ReadField(fields[column - 1]));
                }
            }
            if (workbook.Worksheets.Count == 0)
            {
                workbook.Worksheets.AddLast("Sheet1");
            }
        }

        private static object ReadField(string field)
        {
            double number;
            if (double.TryParse(field, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            return field;
        }
    }
}
