using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace ExcelAddIn1.TaskPane
{
    public class GOAnalysisToolPane : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ExcelAddIn1.Controls.DEGAnalysisPage Page { get { return goAnalysisPage1; } }


        /// <summary>
        /// ユーザー コントロール
        /// </summary>
        public GOAnalysisToolPane()
        {
            InitializeComponent();
        }

        internal void UnSelectSample()
        {
            Globals.ExDEGAAddIn.CurrentReport?.UserInfo.DataFilterViewModel?.UnSelectAll();
        }
        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.goAnalysisPage1 = new ExcelAddIn1.Controls.DEGAnalysisPage();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(400, 1009);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.goAnalysisPage1;
            // 
            // GOAnalysisToolPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.elementHost1);
            this.Name = "GOAnalysisToolPane";
            this.Size = new System.Drawing.Size(400, 1009);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private ExcelAddIn1.Controls.DEGAnalysisPage goAnalysisPage1;
    }
}
