/*
 * Code-behind for the DAVID input view, which sends its two export buttons to
 * ExportSelectedColumns and ExportGeneSymbols on the HeatmapViewModel in DataContext. If
 * DataContext is another type, clicks do nothing.
 */
using ExcelAddIn1.ViewModel;
using System.Windows.Controls;

namespace ExcelAddIn1.Control
{
  /// <summary>
  /// DAVID_Input.xaml の相互作用ロジック
  /// </summary>
  public partial class DAVID_Input : UserControl
  {
    public DAVID_Input()
    {
      InitializeComponent();
    }

    private void OnDataExport(object sender, System.Windows.RoutedEventArgs e)
    {
      HeatmapViewModel vm = this.DataContext as HeatmapViewModel;
      vm?.ExportSelectedColumns();
    }
    private void OnDataExport2(object sender, System.Windows.RoutedEventArgs e)
    {
      HeatmapViewModel vm = this.DataContext as HeatmapViewModel;
      vm?.ExportGeneSymbols();
    }
  }
}
