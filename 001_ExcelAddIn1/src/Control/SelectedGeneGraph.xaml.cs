/*
 * Code-behind for a gene-graph control whose button click hands off to the
 * SelectedGeneGraphViewModel in its DataContext. When the DataContext is another type, the click
 * does nothing.
 */
using ExcelAddIn1.Commands; 
using ExcelAddIn1.ViewModel; 
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Charts;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// SelectedGeneGraph.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectedGeneGraph : UserControl
    {
        public SelectedGeneGraph()
        {
            InitializeComponent();
        }
        private void OnGeneGraph_Click(object sender, RoutedEventArgs e)
        {
            var ViewModel = this.DataContext as SelectedGeneGraphViewModel;

            ViewModel?.OpenGeneGraph();
        }
    }
}
