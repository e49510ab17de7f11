/*
 * Finds a text in the report sheet and, if the user agrees, shows only the rows that contain it.
 * Search turns off screen updating, runs report.FilterAllData(true) and visits every cell of the
 * used range that contains the text, collecting the distinct data rows. It then asks for
 * confirmation with the match count and maps the rows to keys from report.GetKeyData for
 * report.FilterWithKey. The COM ranges it obtains are released as it goes and again in finally,
 * which also turns screen updating back on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using Excel = Microsoft.Office.Interop.Excel;
namespace ExcelAddIn1.ViewModel
{
    public class GeneSearchViewModel : Syncfusion.Windows.Shared.NotificationObject
    {
        private string search;
        public string KeySearch
        {
            get
            {
                return search;
            }
            set
            {
                search = value;
                this.RaisePropertyChanged("KeySearch");
            }
        }

        public void Search()
        {
            BaseReport report = Globals.ExDEGAAddIn.CurrentReport;
            Excel.Range usedRange = null;
            Excel.Range resultRange = null;
            // An empty or null text shows a message and stops before anything on the sheet
            // changes.
            if (string.IsNullOrEmpty(KeySearch))
            {
                System.Windows.MessageBox.Show("검색 정보를 넣어주세요.");
                return;
            }

            try
            {
                Globals.ExDEGAAddIn.Application.ScreenUpdating = false;
                report.FilterAllData(true);
                // With no match, Find returns null, and the search reports that nothing matched.
                usedRange = report.Sheet.UsedRange;
                // xlPart matches the text anywhere inside a cell.
                resultRange = usedRange.Find(KeySearch, Missing.Value, Missing.Value, Excel.XlLookAt.xlPart, Missing.Value, Excel.XlSearchDirection.xlNext, Missing.Value, Missing.Value, Missing.Value);
                if (resultRange == null)
                {
                    System.Windows.MessageBox.Show("매치되는 데이터가 없습니다.");
                    return;
                }
                List<int> rows = new List<int>();
                string firstAddress = resultRange.get_Address(Missing.Value, Missing.Value, Excel.XlReferenceStyle.xlA1, Missing.Value, Missing.Value);
                do
                {                   
                    // Matches in the first two sheet rows are skipped, and several matching cells
                    // in one row count once. Sheet row r is stored as r - 2.
                    if (resultRange.Row > 2 && !rows.Contains(resultRange.Row - 2))
                    {
                        rows.Add(resultRange.Row - 2);
                    }
                    // FindNext wraps around to the first match, so the loop ends when it returns
                    // to firstAddress. Each visited range is released once its successor is known.
                    Excel.Range nextRange = usedRange.FindNext(resultRange);
                    if (Marshal.IsComObject(resultRange))
                    {
                        Marshal.ReleaseComObject(resultRange);
                    }
                    resultRange = nextRange;
                }
                while (resultRange.get_Address(Missing.Value, Missing.Value, Excel.XlReferenceStyle.xlA1, Missing.Value, Missing.Value) != firstAddress);
                MessageBoxResult decision = System.Windows.MessageBox.Show("Match Count: " + rows.Count, "찾기 결과", MessageBoxButton.YesNo);

                if (decision == MessageBoxResult.Yes)
                {
                    List<string> totalGene = report.GetKeyData();
                    List<string> searchGene = new List<string>();                   
                    foreach (int row in rows)
                    {
                        // A stored value of r - 2 reads key index r - 3, so a match in sheet row 5
                        // gives key index 2.
                        searchGene.Add(totalGene[row-1]);                        
                    }
                    report.FilterWithKey(searchGene.ToArray(), true);
                }
                else
                {
                    rows.Clear();
                }
                    
            }
            catch(Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
            finally
            {
                // Runs on every exit from the try block, including the no-match return, so screen
                // updating is turned back on.
                Globals.ExDEGAAddIn.Application.ScreenUpdating = true;

                if (resultRange != null && Marshal.IsComObject(resultRange))
                {
                    Marshal.ReleaseComObject(resultRange);
                }
                if (usedRange != null && Marshal.IsComObject(usedRange))
                {
                    Marshal.ReleaseComObject(usedRange);
                }
            }
        }

        /// <summary>
        /// Clears the search text and, when the report implements IReportController, updates it
        /// with FoldType.Both.
        /// </summary>
        public void Cancel()
        {
            this.KeySearch = string.Empty;
            IReportController controller = Globals.ExDEGAAddIn.CurrentReport as IReportController;
            // Does nothing when no report is open.
            controller?.Update(FoldType.Both);
        }
    }
}
