/*
 * Defines a WPF user control whose content and layout come from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ExcelAddIn1.Control.GeneSelector
{
    /// <summary>
    /// Interaction logic for GenePatternPage2.xaml
    /// </summary>
    public partial class GenePatternPage2 : System.Windows.Controls.UserControl
    {
        public GenePatternPage2()
        {
            // Builds the content defined in the markup.
            InitializeComponent();
        }
    }
}
