/*
 * A Windows Forms window whose client area is filled by an ElementHost carrying the WPF gene
 * category plot, with its view model created alongside the control.
 */
using System.Windows.Forms.Integration;

namespace ExcelAddIn1.Dialogs
{
    /// <summary>
    /// Window of the gene category plot: hosts Control.GeneCategoryPlot with a new GeneCategoryPlotViewModel as its DataContext.
    /// </summary>
    public class GeneCategoryPlotTool : System.Windows.Forms.Form
    {
        public GeneCategoryPlotTool()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.elementHost1 = new ElementHost();
            this.geneCategoryPlot1 = new ExcelAddIn1.Control.GeneCategoryPlot();
            this.geneCategoryPlot1.DataContext = new ExcelAddIn1.ViewModel.GeneCategoryPlotViewModel();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Child = this.geneCategoryPlot1;
            // 
            // GeneCategoryPlotTool
            // 
            this.ClientSize = new System.Drawing.Size(1000, 500);
            this.Controls.Add(this.elementHost1);
            this.Name = "GeneCategoryPlotTool";
            this.Text = "Gene Category Plot";
            this.ResumeLayout(false);
        }

        private ElementHost elementHost1;
        private ExcelAddIn1.Control.GeneCategoryPlot geneCategoryPlot1;
    }
}
