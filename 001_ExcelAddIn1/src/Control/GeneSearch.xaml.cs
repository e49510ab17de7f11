/*
 * Code-behind that maps the search and cancel buttons to Search and Cancel on the bound
 * GeneSearchViewModel. With any other DataContext the clicks are ignored.
 */
using ExcelAddIn1.ViewModel;
using System.Windows.Controls;

namespace ExcelAddIn1.Control
{
  /// <summary>
  /// GeneSearch.xaml の相互作用ロジック
  /// </summary>
  public partial class GeneSearch : UserControl
  {
    public GeneSearch()
    {
      InitializeComponent();
    }
    private void OnGeneSearch_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      GeneSearchViewModel vm = this.DataContext as GeneSearchViewModel;
      vm?.Search();
    }
    private void OnGeneSearchCancel_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      GeneSearchViewModel vm = this.DataContext as GeneSearchViewModel;
      vm?.Cancel();
    }

  }
}
