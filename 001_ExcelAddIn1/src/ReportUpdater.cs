/*
 * Reads blocks of data from an Excel report worksheet and a second GO worksheet through COM
 * interop, for subclasses that update a report. Header cells are located with Range.Find, and each
 * lookup then reads the cells below a header, down to the used range's row count, as strings or
 * floats. The headers array is ordered: two adjacent entries bound a block of sample columns. The
 * oReportSheet, oGOSheet and headers fields must be set before the lookup methods are called. Most
 * methods release the Range objects they obtain in finally blocks, so COM references are freed
 * without waiting for garbage collection.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn1
{
    public abstract class ReportUpdater
    {
        protected const string LastUpdateVersion = "2.0";

        protected BaseReport report;
        protected DataSheet quickGo;
        protected Excel.Worksheet oReportSheet;
        protected Excel.Worksheet oGOSheet;

        private DataTable reportData = new DataTable();

        /// <summary>
        /// Ordered header captions; the header at index i and the one at i + 1 mark where one
        /// sample block starts and where the next begins.
        /// </summary>
        protected string[] headers;

        /// <summary>
        /// Returns true only when every header occurs as a whole-cell match somewhere in the
        /// sheet's used range. It returns false at the first missing header, and also for a null
        /// sheet or a null or empty header list.
        /// </summary>
        protected bool IsReportCheck(Excel.Worksheet sheet, string[] headers)
        {
            if (sheet == null)
            {
                return false;
            }
            else if (headers == null || headers.Length == 0)
            {
                return false;
            }
            else
            {
                bool check = false;
                foreach (string header in headers)
                {
                    check = (sheet.UsedRange.Find(header, Type.Missing, Type.Missing, Excel.XlLookAt.xlWhole, Type.Missing, Excel.XlSearchDirection.xlNext, Type.Missing, Type.Missing, Type.Missing) != null);
                    if (!check)
                    {
                        return false;
                    }

                }
                return true;
            }
        }
        /// <summary>
        /// Counts the columns from the cell holding headers[columnIndex] up to the cell holding the
        /// next header, using partial-match Find. For example, headers in columns C (3) and H (8)
        /// give 5. Both headers must be present, and columnIndex + 1 must be a valid index.
        /// </summary>
        protected int GetSampleCount(Excel.Worksheet sheet, int columnIndex)
        {
            Excel.Range oRangeFrom = null;
            Excel.Range oRangeTo = null;
            try
            {
                oRangeFrom = sheet.UsedRange.Find(headers[columnIndex], Type.Missing, Type.Missing, Excel.XlLookAt.xlPart, Type.Missing, Excel.XlSearchDirection.xlNext, Type.Missing, Type.Missing, Type.Missing);
                oRangeTo = sheet.UsedRange.Find(headers[columnIndex + 1], Type.Missing, Type.Missing, Excel.XlLookAt.xlPart, Type.Missing, Excel.XlSearchDirection.xlNext, Type.Missing, Type.Missing, Type.Missing);

                return (oRangeTo.Column - oRangeFrom.Column);
            }
            finally
            {
                if (oRangeFrom != null && System.Runtime.InteropServices.Marshal.IsComObject(oRangeFrom)) { System.Runtime.InteropServices.Marshal.ReleaseComObject(oRangeFrom); }
                if (oRangeTo != null && System.Runtime.InteropServices.Marshal.IsComObject(oRangeTo)) { System.Runtime.InteropServices.Marshal.ReleaseComObject(oRangeTo); }

            }
        }

        /// <summary>
        /// Reads the row directly under headers[columnIndex] across GetSampleCount columns and
        /// returns the distinct values in first-seen order. Empty cells become "", so several
        /// blanks collapse into one "" entry.
        /// </summary>
        protected List<string> GetSampleNames(Excel.Worksheet sheet, int columnIndex)
        {
            Excel.Range oRangeStart = null;
            Excel.Range oRange = null;
            oRangeStart = sheet.UsedRange.Find(headers[columnIndex], Type.Missing, Type.Missing, Excel.XlLookAt.xlPart, Type.Missing, Excel.XlSearchDirection.xlNext, Type.Missing, Type.Missing, Type.Missing);
            int count = GetSampleCount(sheet, columnIndex);

            List<string> names = new List<string>();
            string name = string.Empty;
            for (int i = 0; i < count; i++)
            {
                // Each cell is released right after its value is read, because the loop obtains a
                // new Range for every column.
                oRange = sheet.Cells[oRangeStart.Row + 1, oRangeStart.Column + i];

                name = oRange.Value == null ? "" : oRange.Value.ToString();
                if (System.Runtime.InteropServices.Marshal.IsComObject(oRange)) { System.Runtime.InteropServices.Marshal.ReleaseComObject(oRange); }
                if (!names.Contains(name))
                {
                    names.Add(name);
                }
            }
            if (System.Runtime.InteropServices.Marshal.IsComObject(oRangeStart)) { System.Runtime.InteropServices.Marshal.ReleaseComObject(oRangeStart); }
            return names;
        }

        /// <summary>
        /// Returns the text before the first '/', with surrounding whitespace trimmed; trimming
        /// with an empty char array removes whitespace. For example, "Ext A / Ctl B" gives "Ext A".
        /// </summary>
        public string GetExternalName(string sampleName)
        {
            string[] splitted = sampleName.Split('/');
            return splitted[0].TrimEnd(Array.Empty<char>()).TrimStart(Array.Empty<char>());
        }
        /// <summary>
        /// Returns the trimmed text after the first '/', so "Ext A / Ctl B" gives "Ctl B". A name
        /// without '/' makes splitted[1] throw IndexOutOfRangeException.
        /// </summary>
        public string GetControlName(string sampleName)
        {
            string[] splitted = sampleName.Split('/');
            return splitted[1].TrimEnd(Array.Empty<char>()).TrimStart(Array.Empty<char>());
        }
        public string PrimaryKey { get; set; }

        /// <summary>
        /// Whole-cell search of the report sheet's used range; it returns null when nothing
        /// matches, and the caller owns the returned Range.
        /// </summary>
        public Excel.Range FindPos(string find)
        {
            return this.oReportSheet.UsedRange.Find(find, Type.Missing, Type.Missing, Excel.XlLookAt.xlWhole, Type.Missing, Excel.XlSearchDirection.xlNext, Type.Missing, Type.Missing, Type.Missing);
        }

        /// <summary>
        /// Reads the column under the key header, from the next row down to the row number equal to
        /// the used range's row count. Any exception, such as a missing key or no visible cells, is
        /// caught; a message is written and the list returned is empty.
        /// </summary>
        public List<string> GetKeyData(string key, bool filter = true)
        {
            Excel.Range oRangeTop = null;
            Excel.Range oRangeStart = null;
            Excel.Range oRangeEnd = null;
            List<string> filteredValues = new List<string>();
            try
            {
                oRangeTop = FindPos(key);
                oRangeStart = this.oReportSheet.Cells[oRangeTop.Row + 1, oRangeTop.Column];
                oRangeEnd = this.oReportSheet.Cells[this.oReportSheet.UsedRange.Rows.Count, oRangeTop.Column];

                if (filter)
                {
                    // SpecialCells with xlCellTypeVisible keeps only the rows that an AutoFilter
                    // or hiding leaves visible.
                    var resultArray = ExcelUtils.ConvertToStringArray(this.oReportSheet.Range[oRangeStart, oRangeEnd].SpecialCells(Excel.XlCellType.xlCellTypeVisible, Type.Missing).Value2, true);
                    filteredValues = new List<string>(resultArray);
                }
                else
                {
                    var resultArray = ExcelUtils.ConvertToStringArray(this.oReportSheet.Range[oRangeStart, oRangeEnd].Cells.Value2, true);
                    filteredValues = new List<string>(resultArray);
                }
            }
            catch (Exception)
            {
                Console.WriteLine("필터링된 데이터가 없습니다.");
            }
            finally
            {
                if (oRangeTop != null && System.Runtime.InteropServices.Marshal.IsComObject(oRangeTop)) { System.Runtime.InteropServices.Marshal.ReleaseComObject(oRangeTop); }
                if (oRangeStart != null && System.Runtime.InteropServices.Marshal.IsComObject(oRangeStart)) { System.Runtime.InteropServices.Marshal.ReleaseComObject(oRangeStart); }
                if (oRangeEnd != null && System.Runtime.InteropServices.Marshal.IsComObject(oRangeEnd)) { System.Runtime.InteropServices.Marshal.ReleaseComObject(oRangeEnd); }
            }
            return filteredValues;
        }

        /// <summary>
        /// Same lookup, using the PrimaryKey column.
        /// </summary>
        public List<string> GetKeyData(bool filter = true)
        {
            return GetKeyData(PrimaryKey, filter);
        }

        /// <summary>
        /// Finds the key header, then looks for the sample text in the row below it. That search
        /// runs from one column left of the key to the used range's column count. The method then
        /// reads the column under the matched cell. No exception is caught here, so a missing key
        /// or sample is passed up to the caller.
        /// </summary>
        public List<T> GetKeyData<T>(string key, string sample)
        {
            Excel.Range oRangeTop = null;
            Excel.Range oRangeStart = null;
            Excel.Range oRangeEnd = null;
            try
            {
                oRangeTop = FindPos(key);
                oRangeStart = oReportSheet.Cells[oRangeTop.Row + 1, oRangeTop.Column - 1];              
                oRangeEnd = this.oReportSheet.Cells[oRangeTop.Row + 1, this.oReportSheet.UsedRange.Columns.Count];
                oRangeTop = this.oReportSheet.Range[oRangeStart, oRangeEnd];

                // LookAt is left as Type.Missing, so Excel uses whatever LookAt setting its last
                // Find used; the match may be partial or whole.
                oRangeTop = oRangeTop.Find(sample, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSearchDirection.xlNext, Type.Missing, Type.Missing, Type.Missing);

                oRangeStart = oReportSheet.Cells[oRangeTop.Row + 1, oRangeTop.Column];
                oRangeEnd = this.oReportSheet.Cells[this.oReportSheet.UsedRange.Rows.Count, oRangeTop.Column];

                List<T> filteredValues = new List<T>();

                Type tType = typeof(T);
                
                var resultArray = ExcelUtils.ConvertToStringArray(this.oReportSheet.Range[oRangeStart, oRangeEnd].Cells.Value2, true);

                // Only float and string are handled; for any other T, every value is skipped and
                // the list comes back empty.
                foreach(string value in resultArray)
                {
                    if (tType == typeof(float))
                    {
                        float v = 0;
                        // A value that fails to parse leaves v at 0, and a parsed NaN is also
                        // replaced with 0, so each row still adds one entry. For example, ["1.5",
                        // "abc", "NaN"] gives [1.5, 0, 0].
                        if (float.TryParse(value, out v))
                        {                            
                            v = float.IsNaN(v) ? 0 : v;
                        }
                        filteredValues.Add((T)((object)v));
                    }
                    else if(tType == typeof(string))
                    {
                        filteredValues.Add((T)((object)value));
                    }
                }

                return filteredValues;
            }
            finally
            {
                if (oRangeTop != null && System.Runtime.InteropServices.Marshal.IsComObject(oRangeTop)) { System.Runtime.InteropServices.Marshal.ReleaseComObject(oRangeTop); }
                if (oRangeStart != null && System.Runtime.InteropServices.Marshal.IsComObject(oRangeStart)) { System.Runtime.InteropServices.Marshal.ReleaseComObject(oRangeStart); }
                if (oRangeEnd != null && System.Runtime.InteropServices.Marshal.IsComObject(oRangeEnd)) { System.Runtime.InteropServices.Marshal.ReleaseComObject(oRangeEnd); }
            }
        }

        /// <summary>
        /// Whole-cell search of the GO sheet's used range; it returns null when nothing matches.
        /// </summary>
        public Excel.Range FindQuickGOPos(string find)
        {
            return this.oGOSheet.UsedRange.Find(find, Type.Missing, Type.Missing, Excel.XlLookAt.xlWhole, Type.Missing, Excel.XlSearchDirection.xlNext, Type.Missing, Type.Missing, Type.Missing);
        }

        /// <summary>
        /// Reads the GO sheet column under goName, from the next row down to the end row. Errors
        /// are caught the same way as in GetKeyData, leaving an empty list.
        /// </summary>
        public List<string> GetQuickGOFlags(string goName)
        {
            Excel.Range oRangeTop = null;
            Excel.Range oRangeStart = null;
            Excel.Range oRangeEnd = null;
            List<string> filteredValues = new List<string>();
            try
            {
                oRangeTop = FindQuickGOPos(goName);
                oRangeStart = this.oGOSheet.Cells[oRangeTop.Row + 1, oRangeTop.Column];
                // The end row comes from the report sheet's used range row count, not the GO
                // sheet's. GO rows below that number are not read, and a shorter GO sheet yields
                // trailing empty entries.
                oRangeEnd = this.oGOSheet.Cells[this.oReportSheet.UsedRange.Rows.Count, oRangeTop.Column];

                var resultArray = ExcelUtils.ConvertToStringArray(this.oGOSheet.Range[oRangeStart, oRangeEnd].Cells.Value2, true);
                filteredValues = new List<string>(resultArray);
            }
            catch (Exception)
            {
                Console.WriteLine("필터링된 데이터가 없습니다.");
            }
            finally
            {
                if (oRangeTop != null && System.Runtime.InteropServices.Marshal.IsComObject(oRangeTop)) { System.Runtime.InteropServices.Marshal.ReleaseComObject(oRangeTop); }
                if (oRangeStart != null && System.Runtime.InteropServices.Marshal.IsComObject(oRangeStart)) { System.Runtime.InteropServices.Marshal.ReleaseComObject(oRangeStart); }
                if (oRangeEnd != null && System.Runtime.InteropServices.Marshal.IsComObject(oRangeEnd)) { System.Runtime.InteropServices.Marshal.ReleaseComObject(oRangeEnd); }
            }
            return filteredValues;
        }
    }
}
