using ExcelAddIn1.Control;
using ExcelAddIn1.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace ExcelAddIn1.Controls
{
    /// <summary>
    /// The page of the analysis task pane: data filter, graph menu, gene search, selected-gene
    /// graph, gene pattern and the exports, each bound to its view model (set in the XAML).
    /// </summary>
    public partial class DEGAnalysisPage : UserControl
    {
        public DEGAnalysisPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the gene pattern window with a new view model.
        /// </summary>
        private void OnGenePattern_Click(object sender, RoutedEventArgs e)
        {
            GenePatternPage window = new GenePatternPage();
            window.DataContext = new GenePatternViewModel();
            window.Show();
        }
    }
}
