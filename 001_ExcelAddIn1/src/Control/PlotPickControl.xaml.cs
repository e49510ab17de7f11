/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace ExcelAddIn1.Control
{
  public partial class PlotPickControl : UserControl
  {
    public PlotPickControl()
    {
      InitializeComponent();
    }
  }
}
