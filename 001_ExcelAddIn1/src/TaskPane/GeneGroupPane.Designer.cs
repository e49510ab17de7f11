using ExcelAddIn1.Control;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Forms.DataVisualization.Charting;


namespace ExcelAddIn1.TaskPane
{
    public class GeneGroupPane : System.Windows.Forms.UserControl
    {

        private BaseReport report
        {
            get { return Globals.ExDEGAAddIn.CurrentReport; }
        }
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// ユーザー コントロール
        /// </summary>
        public GeneGroupPane()
        {
            InitializeComponent();
        }

        public void SelectGOClear()
        {
            if (report != null)
            { 
                report.RemoveAllSelectGeneGroup();
            }
        }

 
        private void OnLoad(object sender, System.EventArgs e)
        {
            // The gene group view model registers itself in the report's UserInfo, where the gene
            // category graph and the data filter reach it.
            new ExcelAddIn1.ViewModel.GeneGroupViewModel();
            geneGroupFilter1.OnLoaded();
        }
        private void OnSelectedGeneGroup(string groupName,bool check)
        {
            IReportController controller = this.report as IReportController;


            if (check == true) { 
                report.AddSelectGeneGroup(groupName);
            }
            else
            {
                report.DelSelectGeneGroup(groupName);
            }
            controller.Update(FoldType.Both);

        }
        private void OnRemoveSelectedGeneGroup()
        {
            Globals.ExDEGAAddIn.GetAnalysisTool("").UnSelectSample();
            if (report != null)
            {
                report.RemoveAllSelectGeneGroup();
            }
            IReportController controller = this.report as IReportController;
            controller?.Update(FoldType.Both);
        }
        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new ElementHost();
            this.geneGroupFilter1 = new ExcelAddIn1.Controls.GeneGroupFilter2();
            this.geneGroupFilter1.SelectedGeneGroupEvent += this.OnSelectedGeneGroup;
            this.geneGroupFilter1.SelectRemoveEvent += this.OnRemoveSelectedGeneGroup;
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(255, 600);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.geneGroupFilter1;

            // 
            // GeneGroupPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.elementHost1);
            this.Name = "GeneGroupPane";
            this.Size = new System.Drawing.Size(255, 600);
            this.Load += new System.EventHandler(this.OnLoad);
            this.ResumeLayout(false);

        }

        #endregion
        private ElementHost elementHost1;
        private ExcelAddIn1.Controls.GeneGroupFilter2 geneGroupFilter1;
    }

}
