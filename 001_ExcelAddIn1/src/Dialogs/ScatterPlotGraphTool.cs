/*
 * A Windows Forms window whose client area is filled by an ElementHost carrying the WPF scatter
 * plot, with its view model created alongside the control.
 */
using System.Windows.Forms.Integration;

namespace ExcelAddIn1.Dialogs
{
    /// <summary>
    /// Window of the scatter plot: hosts Control.ScatterPlot with a new ScatterPlotViewModel as its DataContext.
    /// </summary>
    public class ScatterPlotGraphTool : System.Windows.Forms.Form
    {
        public ScatterPlotGraphTool()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.elementHost1 = new ElementHost();
            this.scatterPlot1 = new ExcelAddIn1.Control.ScatterPlot();
            this.scatterPlot1.DataContext = new ExcelAddIn1.ViewModel.ScatterPlotViewModel();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Child = this.scatterPlot1;
            // 
            // ScatterPlotGraphTool
            // 
            this.ClientSize = new System.Drawing.Size(900, 700);
            this.Controls.Add(this.elementHost1);
            this.Name = "ScatterPlotGraphTool";
            this.Text = "Scatter Plot";
            this.ResumeLayout(false);
        }

        private ElementHost elementHost1;
        private ExcelAddIn1.Control.ScatterPlot scatterPlot1;
    }
}
