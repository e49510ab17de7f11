/*
 * A Windows Forms window around the WPF report update page, where Report reads and writes the
 * page's own Report. The page is initialised only when the window loads, so a Report set before
 * Show is already in place when InitPage runs.
 */
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace ExcelAddIn1.Dialogs
{
    /// <summary>
    /// Window of the report update: hosts Control.ReportUpdatePage on the given report.
    /// </summary>
    public class ReportUpdateTool : System.Windows.Forms.Form
    {
        /// <summary>
        /// Raised once the window has closed. It hides Form.Closed, whose EventHandler does not
        /// fit the callers' void() handlers.
        /// </summary>
        public new System.Action Closed;

        public BaseReport Report
        {
            get { return this.reportUpdatePage1.Report; }
            set { this.reportUpdatePage1.Report = value; }
        }

        public ReportUpdateTool()
        {
            InitializeComponent();
        }

        private void OnLoad(object sender, System.EventArgs e)
        {
            // Runs on Load, after construction and any Report assignment.
            this.reportUpdatePage1.InitPage();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The base call raises FormClosed first, so Closed runs after those handlers.
            base.OnFormClosed(e);
            Closed?.Invoke();
        }

        private void InitializeComponent()
        {
            this.elementHost1 = new ElementHost();
            this.reportUpdatePage1 = new ExcelAddIn1.Control.ReportUpdatePage();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Child = this.reportUpdatePage1;
            // 
            // ReportUpdateTool
            // 
            this.ClientSize = new System.Drawing.Size(300, 150);
            this.Controls.Add(this.elementHost1);
            this.Name = "ReportUpdateTool";
            this.Text = "Report Update";
            this.Load += new System.EventHandler(this.OnLoad);
            this.ResumeLayout(false);
        }

        private ElementHost elementHost1;
        private ExcelAddIn1.Control.ReportUpdatePage reportUpdatePage1;
    }
}
