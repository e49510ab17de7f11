using System.Collections.Generic;
using System.Windows;

namespace ExcelAddIn1.Dialogs
{
    /// <summary>
    /// Selected gene graph: for each gene, its expression per sample and its fold change per
    /// comparison as column charts, under the report's two axis titles.
    /// </summary>
    public partial class GeneGraphTool : Window
    {
        public GeneGraphTool(Dictionary<string, string> axisYTitle, List<Models.GeneGraphModel> genes)
        {
            InitializeComponent();

            chart1Title.Text = axisYTitle["Chart1"];
            chart2Title.Text = axisYTitle["Chart2"];
            geneList.ItemsSource = genes;
        }
    }
}
