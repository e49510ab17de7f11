/*
 * Code-behind whose export button calls ExportData on the HeatmapViewModel bound as DataContext,
 * if one is bound.
 */
using ExcelAddIn1.ViewModel;
using System.Windows.Controls;

namespace ExcelAddIn1.Control
{
  /// <summary>
  /// Heatmap.xaml の相互作用ロジック
  /// </summary>
  public partial class Heatmap : UserControl
  {
    public Heatmap()
    {
      InitializeComponent();
    }

    private void OnDataExport(object sender, System.Windows.RoutedEventArgs e)
    {
      HeatmapViewModel vm = this.DataContext as HeatmapViewModel;
      vm?.ExportData();
    }
  }
}
