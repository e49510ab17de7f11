/*
 * A Windows Forms window whose client area is filled by an ElementHost carrying the WPF volcano
 * plot, with its view model created alongside the control.
 */
using System.Windows.Forms.Integration;

namespace ExcelAddIn1.Dialogs
{
    /// <summary>
    /// Window of the volcano plot: hosts Control.VolcanoPlot with a new VolcanoPlotViewModel as its DataContext.
    /// </summary>
    public class VolcanoPlotGraphTool : System.Windows.Forms.Form
    {
        public VolcanoPlotGraphTool()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.elementHost1 = new ElementHost();
            this.volcanoPlot1 = new ExcelAddIn1.Control.VolcanoPlot();
            this.volcanoPlot1.DataContext = new ExcelAddIn1.ViewModel.VolcanoPlotViewModel();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Child = this.volcanoPlot1;
            // 
            // VolcanoPlotGraphTool
            // 
            this.ClientSize = new System.Drawing.Size(900, 700);
            this.Controls.Add(this.elementHost1);
            this.Name = "VolcanoPlotGraphTool";
            this.Text = "Volcano Plot";
            this.ResumeLayout(false);
        }

        private ElementHost elementHost1;
        private ExcelAddIn1.Control.VolcanoPlot volcanoPlot1;
    }
}
