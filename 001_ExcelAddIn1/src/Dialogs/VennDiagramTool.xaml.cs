using ExcelAddIn1.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ExcelAddIn1.Dialogs
{
    /// <summary>
    /// Venn diagram of the current report: the 2 to 4 comparisons chosen in the list, within the
    /// gene groups ticked in the gene-group menu, drawn by VennGraph_2, _3 or _4.
    /// </summary>
    public partial class VennDiagramTool : Window
    {
        private BaseReport report;
        private List<string> geneGroups = new List<string>();

        public VennDiagramTool()
        {
            InitializeComponent();

            report = Globals.ExDEGAAddIn.CurrentReport;
            compareList.ItemsSource = report.Compares;

            // The menu's AND/OR sets the report's GeneGroupFilterType; its ticks come here.
            geneGroupFilter.SetMode(GeneGroupFilter2.Mode.EMode_VennDiagram);
            geneGroupFilter.OnLoaded();
            geneGroupFilter.SelectedGeneGroupEvent += OnSelectedGeneGroup;
        }

        private void OnSelectedGeneGroup(string name, bool check)
        {
            if (check)
                geneGroups.Add(name);
            else
                geneGroups.Remove(name);

            // A diagram already shown is drawn again with the new groups.
            if (graphHost.Content != null)
                Draw();
        }

        private void OnDraw_Click(object sender, RoutedEventArgs e)
        {
            Draw();
        }

        /// <summary>
        /// The comparisons become A, B, C and D in the order they were chosen.
        /// </summary>
        private void Draw()
        {
            string[] samples = compareList.SelectedItems.Cast<string>().ToArray();
            IVennGraphController graph;
            switch (samples.Length)
            {
                case 2:
                    graph = new VennGraph_2();
                    break;
                case 3:
                    graph = new VennGraph_3();
                    break;
                case 4:
                    graph = new VennGraph_4();
                    break;
                default:
                    MessageBox.Show(this, "Choose 2 to 4 comparisons.", "ExDEGA");
                    return;
            }

            graph.SetModel(ExDEGAAddIn.MakeVennDiagramModel(report, samples, geneGroups.ToArray()));
            graphHost.Content = graph;
        }
    }
}
