using ExcelAddIn1.ViewModel;
using System.Windows.Controls;

namespace ExcelAddIn1.Control
{
  /// <summary>
  /// KEGG_Input.xaml の相互作用ロジック
  /// </summary>
  public partial class KEGG_Input : UserControl
  {
    public KEGG_Input()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Shares HeatmapViewModel with the heatmap view but calls ExportKeggColors instead of ExportData.
    /// </summary>
    private void OnDataExport(object sender, System.Windows.RoutedEventArgs e)
    {
      HeatmapViewModel vm = this.DataContext as HeatmapViewModel;
      vm?.ExportKeggColors();
    }


  }
}
