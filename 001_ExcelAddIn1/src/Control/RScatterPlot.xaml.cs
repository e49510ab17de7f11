/*
 * Defines a WPF user control whose layout comes from its XAML markup, and which declares routed
 * click handlers for option, save and graph-update events.
 */
using Microsoft.Win32;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using Color = System.Drawing.Color;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// Interaction logic for RScatterPlot.xaml
    /// </summary>
    public partial class RScatterPlot : System.Windows.Controls.UserControl
    {
        public RScatterPlot()
        {
            // Loads the XAML-defined content; named elements from the markup stay unset until this
            // call has run.
            InitializeComponent();
        }

        private void OnOption_Click(object sender, RoutedEventArgs e)
        {

        }

        private void OnSave_Click(object sender, RoutedEventArgs e)
        {

        }

        private void OnUpdatedGraph_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
