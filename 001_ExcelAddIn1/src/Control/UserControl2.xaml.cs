/*
 * Code-behind for a user control that only loads its XAML content and has no logic of its own.
 */
using System.Windows;
using Syncfusion.UI.Xaml.Charts;
using System.Windows.Controls;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// UserControl2.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControl2 : UserControl
    {
        public UserControl2()
        {
            InitializeComponent();
        }
    }
}
