/*
 * Code-behind for a settings page with a private shortcut to the add-in's current report and two
 * click handlers with empty bodies.
 */
using System.Windows;
using Syncfusion.UI.Xaml.Charts;
using System.Windows.Controls;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// SettingsPage.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingsPage : UserControl
    {
        private BaseReport report
        {
            get
            {
                // The getter is evaluated on each access, so it returns whichever report the
                // add-in holds at that moment.
                return Globals.ExDEGAAddIn.CurrentReport;
            }
        }

        public SettingsPage()
        {
            InitializeComponent();
        }

        private void OnRInstall_Click(object sender, RoutedEventArgs e)
        {
        }

        private void OnRTest_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
