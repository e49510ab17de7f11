/*
 * Code-behind for a Syncfusion chromeless window. Its add, delete and search buttons call
 * AddCondition, DelCondition and PatternSearch on the GenePatternViewModel in DataContext, and do
 * nothing if another type is bound.
 */
using ExcelAddIn1.ViewModel;
using Syncfusion.Windows.Shared;
using System.Windows;
using System.Windows.Controls;

namespace ExcelAddIn1.Control
{
  /// <summary>
  /// GenePatternPage.xaml の相互作用ロジック
  /// </summary>
  public partial class GenePatternPage : ChromelessWindow
  {
    public GenePatternPage()
    {
      InitializeComponent();
    }

    private void OnAddPattern(object sender, RoutedEventArgs e)
    {
      (DataContext as GenePatternViewModel)?.AddCondition();
    }

    private void OnDelPattern(object sender, RoutedEventArgs e)
    {
      (DataContext as GenePatternViewModel)?.DelCondition();
    }

    private void OnPatternSearch(object sender, RoutedEventArgs e)
    {
      (DataContext as GenePatternViewModel)?.PatternSearch();
    }

  }
}
