/*
 * Hosts the gene group filter panel. The settings button goes to a controller picked by the
 * current report's format version, while the all-data button goes straight to the report's gene
 * group view model.
 */
using ExcelAddIn1.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using ExcelAddIn1.Models;
using Syncfusion.UI.Xaml.Grid;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// GeneGroupFilter.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class GeneGroupFilter : UserControl
    {
        IGeneGroupFilter Controller;
        public GeneGroupFilter()
        {
            InitializeComponent();
            // Report versions 1.0 and 2.0 use the Version2 filter, and 3.0 and 4.0 use the
            // Version3 filter. Any other version leaves Controller null.
            switch (Globals.ExDEGAAddIn.CurrentReport.Info.Version)
            {
                case "1.0":
                case "2.0":
                    Controller = new ExcelAddIn1.Controls.Version2.GeneGroupFilter(Globals.ExDEGAAddIn.CurrentReport);
                    break;
                case "3.0":
                case "4.0":
                    Controller = new ExcelAddIn1.Controls.Version3.GeneGroupFilter(Globals.ExDEGAAddIn.CurrentReport);
                    break;
                default:
                    break;
            }
        }

        private void OnAllDataView(object sender, RoutedEventArgs e)
        {
            Globals.ExDEGAAddIn.CurrentReport.UserInfo.GeneGroupViewModel?.AllDataView();
        }

        private void OnOpenGeneCategorySettings(object sender, RoutedEventArgs e)
        {
            Controller.OpenGeneGroupSettings();
        }
    }
}
