/*
 * Static helpers for the Excel interop layer: finding worksheets by name or by a "SheetID" custom
 * property, creating sheets, copying a DataTable to and from a block of cells, building A1-style
 * reference text, and reading or writing sheet-level and workbook-level custom properties. The
 * overloads without a Workbook search the application's Worksheets collection, which Excel
 * resolves to the active workbook. NewSheet depends on GetWorkSheetByName throwing when no sheet
 * matches, and uses that exception to decide to create one.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ExcelAddIn1
{
    public class ExcelUtils
    {
        /// <summary>
        /// True when any sheet has a "Company" custom property equal to "lordalor"; the match is
        /// exact and case-sensitive.
        /// </summary>
        public static bool lordaLorDocumentCheck(Workbook wb)
        {
            if (wb == null) return false;

            foreach (Worksheet ws in wb.Worksheets)
            {
                foreach (CustomProperty p in ws.CustomProperties)
                {
                    if( p.Name == "Company" )
                    {
                        string company = p.Value as string;
                        // A non-string property value makes company null, and this call then throws.
                        if ( company.Equals("lordalor") )
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Exact, case-sensitive match on the sheet name; returns the first hit.
        /// </summary>
        public static Worksheet GetWorkSheetByName(string name)
        {
            foreach (Worksheet ws in Globals.ExDEGAAddIn.Application.Worksheets)
            {
                if (ws.Name.Equals(name))
                {
                    return ws;
                }
            }

            // Callers such as NewSheet catch this to detect that no sheet has the name.
            throw new Exception();
        }

        /// <summary>
        /// Unlike the overload above, a missing workbook, empty name or absent sheet gives null
        /// rather than an exception.
        /// </summary>
        internal static Worksheet GetWorkSheetByName(Workbook wb, string name)
        {
            if (wb == null || string.IsNullOrEmpty(name)) return null;

            foreach (Worksheet ws in wb.Worksheets)
            {
                if (ws.Name.Equals(name))
                {
                    return ws;
                }
            }

            return null; 
        }

        /// <summary>
        /// Returns the first sheet whose "SheetID" property equals id; a property value that isn't
        /// a string becomes null and never matches.
        /// </summary>
        public static Worksheet GetWorkSheetByID(string id)
        {
            foreach (Worksheet ws in Globals.ExDEGAAddIn.Application.Worksheets)
            {
                foreach (CustomProperty p in ws.CustomProperties)
                {
                    if (p.Name == "SheetID")
                    {
                        string sid = p.Value as string;
                        if (id.Equals(sid))
                        {
                            return ws;
                        }
                    }
                }
            }

            return null;
        }

        public static Worksheet GetWorkSheetByID(Workbook wb, string id)
        {
            if (wb == null || string.IsNullOrEmpty(id)) return null;

            foreach (Worksheet ws in wb.Worksheets)
            {
                foreach (CustomProperty p in ws.CustomProperties)
                {
                    if (p.Name == "SheetID")
                    {
                        string sid = p.Value as string;
                        if (id.Equals(sid))
                        {
                            return ws;
                        }
                    }
                }
            }
            return null;
        }

        public static Worksheet NewSheet()
        {
            return Globals.ExDEGAAddIn.Application.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }

        /// <summary>
        /// Returns an existing sheet of that name unchanged; otherwise adds a sheet at Excel's
        /// default position and renames it.
        /// </summary>
        public static Worksheet NewSheet(string name)
        {
            Worksheet ws = null;
            
            try
            {
                ws = GetWorkSheetByName(name);

                return ws;
            }
            catch(Exception)
            {
                ws = Globals.ExDEGAAddIn.Application.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                ws.Name = name;
                return ws;
            }
        }

        /// <summary>
        /// The visibility is applied only to a newly created sheet; an existing sheet is returned
        /// with its current visibility.
        /// </summary>
        public static Worksheet NewSheet(string name, XlSheetVisibility visible)
        {
            Worksheet ws = null;
            try
            {
                ws = ExcelUtils.GetWorkSheetByName(name);
            }
            catch (Exception)
            {
            }

            if (ws == null)
            {
                ws = Globals.ExDEGAAddIn.Application.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                ws.Name = name;
                ws.Visible = visible;
            }

            return ws;
        }
 
        /// <summary>
        /// Writes only the data rows, not the column names, starting at A1, in one Value2
        /// assignment over the whole block instead of one call per cell.
        /// </summary>
        public static void SetExcelData(Worksheet sheet, DataTable table)
        {
            if (table != null && table.Rows.Count > 0 && table.Columns.Count > 0)
            {
                // Rows by columns, matching the target range shape; for example a 3×2 table fills
                // A1:B3.
                object[,] values = new object[table.Rows.Count, table.Columns.Count];

                for (int i = 0; i < table.Rows.Count; i++)
                {
                    DataRow row = table.Rows[i];
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        values[i, j] = row[j];
                    }
                }

                Microsoft.Office.Interop.Excel.Range startCell = sheet.Cells[1, 1];
                // An empty table is skipped above: it would give Cells[0, 0], which Excel rejects.
                Microsoft.Office.Interop.Excel.Range endCell = sheet.Cells[table.Rows.Count, table.Columns.Count];

                sheet.get_Range(startCell, endCell).Value2 = values;
            }
        }

        /// <summary>
        /// Reads the used range column by column into a table of string columns named A, B, C… by
        /// position in the used range; the first column creates the rows and later columns fill
        /// them.
        /// </summary>
        public static DataTable GetExcelData(Worksheet sheet)
        {
            DataTable convertedDataTable = new DataTable();

            Microsoft.Office.Interop.Excel.Range range = sheet.UsedRange;

            for (int i = 1; i <= range.Columns.Count; ++i)
            {
                DataColumn dc = new DataColumn();
                // Every column is typed as string, because cell values go through
                // ConvertToStringArray or Convert.ToString.
                dc.DataType = Type.GetType("System.String");
                dc.ColumnName = ExcelUtils.GetExcelColumnName(i);

                convertedDataTable.Columns.Add(dc);

                // The i-th column of the used range, wherever the used range starts. One cell reads
                // as a single value, not an array.
                Microsoft.Office.Interop.Excel.Range columnRange = sheet.Range[range.Cells[1, i], range.Cells[range.Rows.Count, i]];
                object values = columnRange.Cells.get_Value(Type.Missing);

                string[] columnValues = values is Array ? ConvertToStringArray((Array)values, true) : new string[] { Convert.ToString(values) };
                if (i == 1)
                {
                    for (int row = 0; row < columnValues.Length; ++row)
                    {
                        DataRow dr = convertedDataTable.NewRow();
                        dr[dc.ColumnName] = columnValues[row];
                        convertedDataTable.Rows.Add(dr);
                    }
                }
                else
                {
                    // Rows come from the first column; every column of the used range has the same
                    // row count, so the index stays in range.
                    for (int row = 0; row < columnValues.Length; ++row)
                    {
                        DataRow dr = convertedDataTable.Rows[row];
                        dr[dc.ColumnName] = columnValues[row];
                    }
                }
            }

            return convertedDataTable;
        }

        /// <summary>
        /// Converts a 1-based column number to letters in bijective base 26. Example: 28 gives
        /// modulo 1 ('B'), then dividend (28-1)/26 = 1 gives 'A', so "AB"; 26 gives "Z". Zero or a
        /// negative number gives an empty string.
        /// </summary>
        public static string GetExcelColumnName(int columnNumber)
        {
            int dividend = columnNumber;
            string columnName = String.Empty;
            int modulo;

            while (dividend > 0)
            {
                // Subtracting 1 maps 1..26 to 0..25 so 'Z' comes out for 26 rather than wrapping
                // to zero.
                modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (dividend - modulo) / 26;
            }

            return columnName;
        }

        /// <summary>
        /// Expects the 1-based two-dimensional array Excel returns for a range; isRow reads down
        /// the first column (i,1), otherwise along the first row (1,i). Empty cells become "". The
        /// length is the total element count, so the array must be a single row or column.
        /// </summary>
        public static string[] ConvertToStringArray(System.Array values, bool isRow=false)
        {
            string[] ret = new string[values.Length];
            for (int i = 1; i <= values.Length; i++)
            {
                if (isRow)
                {
                    if( values.GetValue(i, 1) == null )
                    {
                        ret[i - 1] = "";
                    }
                    else
                    {
                        ret[i - 1] = values.GetValue(i, 1).ToString();
                    }
                }
                else
                {
                    if (values.GetValue(1, i) == null)
                    {
                        ret[i - 1] = "";
                    }
                    else
                    {
                        ret[i - 1] = values.GetValue(1, i).ToString();
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// With one range the result is a whole-column reference such as "Sheet1!C:C"; with two it
        /// is a block such as "Sheet1!B2:D10", taking each range's top-left cell.
        /// </summary>
        public static string GetRangeToRangeName(Worksheet worksheet, Microsoft.Office.Interop.Excel.Range range, Microsoft.Office.Interop.Excel.Range range2 = null)
        {
            if (range2 == null)
            {
                string leftColumn = GetExcelColumnName(range.Column);
                return worksheet.Name + "!" + leftColumn + ":" + leftColumn;
            }
            else
            {
                string leftName = GetRangeName(range);
                string rightName = GetRangeName(range2);

                return worksheet.Name + "!" + leftName + ":" + rightName;
            }
        }

        /// <summary>
        /// Only the top-left cell is used, giving for example "Sheet1!B7".
        /// </summary>
        public static string GetRangeName(Worksheet worksheet, Microsoft.Office.Interop.Excel.Range range)
        {
            string columnName = GetExcelColumnName(range.Column);
            return worksheet.Name + "!" + columnName + range.Row; 
        }

        public static string GetRangeName(Microsoft.Office.Interop.Excel.Range range)
        {
            string columnName = GetExcelColumnName(range.Column);
            return columnName + range.Row; 
        }

        /// <summary>
        /// Tries to add first; when Add throws, every property of that name is updated instead, or
        /// deleted if the new value is null or empty. An empty value on the add path is stored, not
        /// deleted.
        /// </summary>
        public static void SetProperties(Worksheet worksheet, string name, string value)
        {
            try
            {
                worksheet.CustomProperties.Add(name, value);
            }
            catch(Exception)
            {
                foreach (CustomProperty p in worksheet.CustomProperties)
                {
                    if (p.Name.Equals(name))
                    {
                        if (string.IsNullOrEmpty(value))
                        {
                            p.Delete();
                        }
                        else
                        {
                            p.Value = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first matching property's raw value, or null when no property has the name.
        /// </summary>
        public static object GetProperties(Worksheet worksheet, string name)
        {
            foreach (CustomProperty p in worksheet.CustomProperties)
            {
                if (p.Name.Equals(name))
                {
                    return p.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Errors are swallowed, so a missing property or a failing delete leaves the sheet as it
        /// was without reporting.
        /// </summary>
        public static void DelProperties(Worksheet worksheet, string name)
        {
            try
            {
                foreach (CustomProperty p in worksheet.CustomProperties)
                {
                    if (p.Name.Equals(name))
                    {
                        p.Delete();
                        // Stops after one deletion so the loop does not go on over a collection it
                        // has just changed.
                        break;
                    }
                }
            }
            catch( Exception )
            {

            }
        }

        public static void SetDocumentProperties(Workbook wb, string name, string value)
        {
            Microsoft.Office.Core.DocumentProperties custProps = wb.CustomDocumentProperties;

            try
            {
                // Writes to the custom document properties collection; when Add fails the
                // existing entry is overwritten.
                custProps.Add(name, false, Type.Missing, value, Type.Missing);
            }
            catch(Exception)
            {
                custProps[name].Value = value;
            }
        }

        /// <summary>
        /// Looks the property up by name through the collection's indexer and returns its value as
        /// an untyped object; callers cast it.
        /// </summary>
        public static object GetDocumentProperties(Workbook wb, string name)
        {
            Microsoft.Office.Core.DocumentProperties custProps = wb.CustomDocumentProperties;
            Microsoft.Office.Core.DocumentProperty p = custProps[name];
            return p.Value;
        }

        public static void DelDocumentProperties(Workbook wb, string name)
        {
            Microsoft.Office.Core.DocumentProperties custProps = wb.CustomDocumentProperties;
            Microsoft.Office.Core.DocumentProperty p = custProps[name];
            p.Delete();
        }

    }
}
