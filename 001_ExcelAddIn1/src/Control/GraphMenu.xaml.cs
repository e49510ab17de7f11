/*
 * Menu of graph launchers. The scatter and volcano buttons each build a new tool window and show
 * it with Excel's active window as owner. The Venn button hands opening over to the add-in's
 * OpenVennDiagram.
 */
using ExcelAddIn1.Dialogs;
using System.Windows;
using System.Windows.Controls;

namespace ExcelAddIn1.Control
{
  /// <summary>
  /// GraphMenu.xaml の相互作用ロジック
  /// </summary>
  public partial class GraphMenu : UserControl
  {
    public GraphMenu()
    {
      InitializeComponent();
    }

    /// <summary>
    /// A new tool is built on each click, so repeated clicks open several windows.
    /// </summary>
    private void OnScatterPlot_Click(object sender, RoutedEventArgs e)
    {
      ScatterPlotGraphTool tool = new ScatterPlotGraphTool();
      tool.Show(Globals.ExDEGAAddIn.Application.ActiveWindow as System.Windows.Forms.IWin32Window);
    }

    private void OnVolcanoPlot_Click(object sender, RoutedEventArgs e)
    {
      VolcanoPlotGraphTool tool = new VolcanoPlotGraphTool();
      tool.Show(Globals.ExDEGAAddIn.Application.ActiveWindow as System.Windows.Forms.IWin32Window);
    }

    private void OnVennDiagram_Click(object sender, RoutedEventArgs e)
    {
      Globals.ExDEGAAddIn.OpenVennDiagram();
    }


  }
}
