/*
 * Wraps one Excel worksheet holding a table with a "Gene Symbol" header cell, and reads, filters
 * and trims that table through Excel interop. Most lookups run a whole-cell Find over the used
 * range to locate a header text. They then build a span from the row below that header down to the
 * used range's last row, in the header's column. Filtering applies AutoFilter to the used block,
 * and readers given a filter flag keep only the cells Excel reports as visible. A comma-joined
 * name list lives in the sheet property "QuickGos", and the row under a "GOA" cell serves as a
 * second header row.
 */
using System;
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn1
{
    /// <summary>
    /// Holds no state beyond the worksheet, so every member queries Excel again and sees edits made
    /// between calls.
    /// </summary>
    public class DataSheet
    {
        public DataSheet(Excel.Worksheet sheet)
        {
            Sheet = sheet;
        }
        public Excel.Worksheet Sheet { get; set; }
        /// <summary>
        /// Counts rows below the "Gene Symbol" header, taking the used range's row count as the
        /// last row number; with 101 used rows and the header in row 1 the result is 100. Rows
        /// hidden by a filter are still counted.
        /// </summary>
        public int DataCount { get { return Sheet.UsedRange.Rows.Count - GetGeneSymbolRange().Row; } }
        public string[] QuickGos 
        {
            // The property holds one comma-joined string, and Split turns it back into an array,
            // so a name that itself contains a comma comes back as two entries.
            get { return (ExcelUtils.GetProperties(Sheet, "QuickGos") as string).Split(','); }
            set
            {
                // Assigning null removes the property outright instead of storing an empty list.
                if (value == null)
                {
                    ExcelUtils.DelProperties(Sheet, "QuickGos");
                }
                else
                {
                    string quickGos = string.Join(",", value);
                    ExcelUtils.SetProperties(Sheet, "QuickGos", quickGos);
                }
            }
        }

        public void ShowAllData()
        {
            // Turning AutoFilterMode off removes the filter arrows and their criteria, so rows
            // hidden by a filter are shown again.
            Sheet.AutoFilterMode = false;
        }

        public void DataSheetFilter(dynamic Field, 
                                 dynamic Criteria1, 
                                 Excel.XlAutoFilterOperator Operator, 
                                 dynamic Criteria2, 
                                 dynamic VisibleDropDown)
        {
            // The block runs from A1 to the cell at the used range's row and column counts, so
            // Field counts columns from A; Field 3 filters column C.
            Excel.Range beginPoint = Sheet.Cells[1, 1];
            Excel.Range endPoint = Sheet.Cells[Sheet.UsedRange.Rows.Count, Sheet.UsedRange.Columns.Count];

            Sheet.Range[beginPoint, endPoint].AutoFilter(Field, Criteria1, Operator, Criteria2, VisibleDropDown);

        }
        public int GetSheetFilterCount()
        {
            // The span starts one row under the "Gene Symbol" header and ends at the used range's
            // row count, in the header's column.
            Excel.Range startCell = Sheet.Cells[GetGeneSymbolRange().Row + 1, GetGeneSymbolRange().Column];
            Excel.Range endCell = Sheet.Cells[Sheet.UsedRange.Rows.Count, GetGeneSymbolRange().Column];

            // Excel raises an error when no cell in the span is visible, and that error reaches
            // the caller, because this method has no catch.
            Excel.Range filteredCells = Sheet.Range[startCell, endCell].Cells.SpecialCells(Excel.XlCellType.xlCellTypeVisible);

            int visibleCount = 0;
            // Counting by enumerating cells covers every area of the result, including a visible
            // set split into several blocks by hidden rows.
            foreach (Excel.Range cell in filteredCells)
            {
                visibleCount++;
            }

            return visibleCount;
        }

        [Obsolete]
        public List<string> GetGeneSymbolData(bool filter = true)
        {
            // Both corners start as null so the finally block can tell whether they were assigned
            // before a failure.
            Excel.Range startCell = null;
            Excel.Range endCell = null;
            List<string> list = new List<string>();
            try
            {
                startCell = Sheet.Cells[GetGeneSymbolRange().Row + 1, GetGeneSymbolRange().Column];
                endCell = Sheet.Cells[Sheet.UsedRange.Rows.Count, GetGeneSymbolRange().Column];
                // With filter set, only visible cells are read. Both branches skip empty cells, so
                // the list can be shorter than the row span.
                if(filter)
                {
                    foreach (Excel.Range item in Sheet.Range[startCell, endCell].Cells.SpecialCells(Excel.XlCellType.xlCellTypeVisible))
                    {
                        if (item.Value2 != null)
                        {
                            list.Add(item.Value2.ToString());
                        }
                    }
                } 
                else
                {
                    foreach (Excel.Range item in Sheet.Range[startCell, endCell].Cells)
                    {
                        if (item.Value2 != null)
                        {
                            list.Add(item.Value2.ToString());
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure ends here, including a missing header or a span with no visible
                // cells. The method then returns whatever was collected up to that point, which
                // can be an empty list.
                System.Console.WriteLine("필터링된 데이터가 없습니다.");
            }
            finally
            {
                // Only the two corner cells are released, which drops their COM references at once
                // instead of waiting for the runtime to collect them.
                if (startCell != null && System.Runtime.InteropServices.Marshal.IsComObject(startCell))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(startCell);
                }
                if (endCell != null && System.Runtime.InteropServices.Marshal.IsComObject(endCell))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(endCell);
                }
            }


            return list;
        }
        /// <summary>
        /// Works like GetGeneSymbolData, but the column is the one whose header cell text equals
        /// key.
        /// </summary>
        public List<string> GetKeyData(string key, bool filter = true)
        {
            Excel.Range startCell = null;
            Excel.Range endCell = null;
            List<string> list = new List<string>();
            try
            {
                // Each GetKeyRange call repeats the Find for the key. A missing key makes the
                // access throw, and the catch below then returns an empty list.
                startCell = Sheet.Cells[GetKeyRange(key).Row + 1, GetKeyRange(key).Column];
                endCell = Sheet.Cells[Sheet.UsedRange.Rows.Count, GetKeyRange(key).Column];
                if (filter)
                {
                    foreach (Excel.Range item in Sheet.Range[startCell, endCell].Cells.SpecialCells(Excel.XlCellType.xlCellTypeVisible))
                    {
                        if (item.Value2 != null)
                        {
                            list.Add(item.Value2.ToString());
                        }
                    }
                }
                else
                {
                    foreach (Excel.Range item in Sheet.Range[startCell, endCell].Cells)
                    {
                        if (item.Value2 != null)
                        {
                            list.Add(item.Value2.ToString());
                        }
                    }
                }
            }
            catch (Exception)
            {
                System.Console.WriteLine("필터링된 데이터가 없습니다.");
            }
            finally
            {
                if (startCell != null && System.Runtime.InteropServices.Marshal.IsComObject(startCell))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(startCell);
                }
                if (endCell != null && System.Runtime.InteropServices.Marshal.IsComObject(endCell))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(endCell);
                }
            }


            return list;
        }
        /// <summary>
        /// With xlWhole the cell's entire text must equal key, so "Gene" does not match "Gene
        /// Symbol". Find returns null when nothing matches, and callers that read Row from that
        /// result then throw.
        /// </summary>
        public Excel.Range GetKeyRange(string key)
        {
            return Sheet.UsedRange.Find(key,
                                 System.Type.Missing,
                                 System.Type.Missing,
                                 Excel.XlLookAt.xlWhole,
                                System.Type.Missing,
                                Excel.XlSearchDirection.xlNext,
                                System.Type.Missing,
                                System.Type.Missing,
                                System.Type.Missing);
        }
        /// <summary>
        /// The span starts under the key's header and ends on the used range's last row, in the
        /// column of the "Gene Symbol" header.
        /// </summary>
        public Excel.Range GetKeyDataRange(string key)
        {
            Excel.Range startCell = Sheet.Cells[GetKeyRange(key).Row + 1, GetKeyRange(key).Column];
            Excel.Range endCell = Sheet.Cells[Sheet.UsedRange.Rows.Count, GetGeneSymbolRange().Column];
            return Sheet.Range[startCell, endCell];
        }

        /// <summary>
        /// If several cells hold "Gene Symbol", the first one in Find's search order wins.
        /// </summary>
        public Excel.Range GetGeneSymbolRange()
        {
            return Sheet.UsedRange.Find("Gene Symbol",
                                 System.Type.Missing,
                                 System.Type.Missing,
                                 Excel.XlLookAt.xlWhole,
                                System.Type.Missing,
                                Excel.XlSearchDirection.xlNext,
                                System.Type.Missing,
                                System.Type.Missing,
                                System.Type.Missing);
        }
        [Obsolete]
        public Excel.Range GetGeneSymbolDataRange()
        {
            Excel.Range startCell = Sheet.Cells[GetGeneSymbolRange().Row + 1, GetGeneSymbolRange().Column];
            Excel.Range endCell = Sheet.Cells[Sheet.UsedRange.Rows.Count, GetGeneSymbolRange().Column];
            return Sheet.Range[startCell, endCell];
        }

        /// <summary>
        /// The cell found here anchors the quick header row, which GetQuickGoRange takes as the row
        /// directly below it.
        /// </summary>
        public Excel.Range GetGOAPos()
        {
            return Sheet.UsedRange.Find("GOA",
                                 System.Type.Missing,
                                 System.Type.Missing,
                                 Excel.XlLookAt.xlWhole,
                                System.Type.Missing,
                                Excel.XlSearchDirection.xlNext,
                                System.Type.Missing,
                                System.Type.Missing,
                                System.Type.Missing);
        }
        /// <summary>
        /// For an empty name, the result is the row below "GOA", from the GOA column to the column
        /// numbered by the used range's column count; GOA at D2 with 8 used columns gives D3:H3.
        /// Otherwise the result is the cell whose whole text equals name, or null.
        /// </summary>
        public Excel.Range GetQuickGoRange(string name = "")
        {
            if (string.IsNullOrEmpty(name))
            {
                Excel.Range startCell = Sheet.Cells[GetGOAPos().Row + 1, GetGOAPos().Column];
                Excel.Range endCell = Sheet.Cells[GetGOAPos().Row + 1, Sheet.UsedRange.Columns.Count];

                return Sheet.Range[startCell, endCell];
            } 
            else
            {
                return Sheet.UsedRange.Find(name,
                                 System.Type.Missing,
                                 System.Type.Missing,
                                 Excel.XlLookAt.xlWhole,
                                System.Type.Missing,
                                Excel.XlSearchDirection.xlNext,
                                System.Type.Missing,
                                System.Type.Missing,
                                System.Type.Missing);
            }
            
        }
        /// <summary>
        /// Headers are read from the quick header row below "GOA".
        /// </summary>
        public string[] GetQuickGoHeaders()
        {
            Excel.Range headerRange = GetQuickGoRange("");
            // A multi-cell range returns its values as a 2-D array for ExcelUtils to convert,
            // while a single cell returns a scalar, which is wrapped in a one-element array
            // instead.
            if (headerRange.Cells.Count > 1)
            {
                return ExcelUtils.ConvertToStringArray((Array)headerRange.Cells.Value2,false);
            } 
            else
            {
                return new string[] { (string)headerRange.Cells.Value2 };
            }
        }
        /// <summary>
        /// True when any cell in the used range has exactly this text, whether or not that cell
        /// lies in the quick header row.
        /// </summary>
        public bool IsQuickGo(string name)
        {
            Excel.Range range = Sheet.UsedRange.Find(name,
                                 System.Type.Missing,
                                 System.Type.Missing,
                                 Excel.XlLookAt.xlWhole,
                                System.Type.Missing,
                                Excel.XlSearchDirection.xlNext,
                                System.Type.Missing,
                                System.Type.Missing,
                                System.Type.Missing);
            return range != null;
        }
        /// <summary>
        /// Deletes the entire worksheet column that holds the first cell matching name, and columns
        /// to its right shift left. Nothing changes when no cell matches.
        /// </summary>
        public void DelGeneOntology(string name)
        {
            Excel.Range range = null;
            try
            {
                // The check runs first so that the column is only fetched and deleted when a match
                // exists, which means Find runs twice for the same name.
                if (IsQuickGo(name))
                {
                    range = GetQuickGoRange(name);
                    range.EntireColumn.Delete();
                }
            } 
            finally
            {
                if (range != null && System.Runtime.InteropServices.Marshal.IsComObject(range))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(range);
                }
            }
        }
    }
}
