/*
 * Edits the gene groups held in Report.geneGroupDict through a small form. The list shows the
 * group names, Add builds a group from the ID box, Pathway opens the pathway picker and adds one
 * group per ticked pathway, and Delete removes the listed group that is selected. Every change
 * ends in ApplyChanges, which writes the report data back and refreshes this list and the
 * gene-group menus. Report must be set before the form loads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ExcelAddIn1.Dialogs
{
    /// <summary>
    /// Gene group settings of a version 3 or 4 report: adds a gene group from typed or pasted IDs,
    /// or one per pathway ticked in the pathway picker, deletes one, and keeps the change in the
    /// report.
    /// </summary>
    public class GeneCategorySettingTool : System.Windows.Forms.Form
    {
        public BaseReport Report { get; set; }

        public GeneCategorySettingTool()
        {
            InitializeComponent();
        }

        private void OnLoad(object sender, EventArgs e)
        {
            UpdateList();
        }

        private void UpdateList()
        {
            this.listBox1.Items.Clear();
            // Names are listed in the dictionary's enumeration order.
            foreach (string name in Report.geneGroupDict.Keys)
            {
                this.listBox1.Items.Add(name);
            }
        }

        /// <summary>
        /// One ID a line; blank lines are dropped.
        /// </summary>
        private void OnAdd(object sender, EventArgs e)
        {
            string name = this.nameBox.Text;
            // A group with a name but no IDs still goes through to AddGeneGroup.
            if (name.Length == 0) return;

            List<string> ids = GetIDs(this.idBox.Text);
            AddGroup(name, ids);
            ApplyChanges();
        }

        public static List<string> GetIDs(string text)
        {
            // Example: "a\r\n\r\nb " loses its \r to give "a\n\nb ", splits into "a", "" and "b ",
            // and the empty entry is dropped, leaving "a" and "b ". Spaces inside a line are kept.
            List<string> ids = new List<string>(text.Replace("\r", string.Empty).Split('\n'));
            ids.RemoveAll(string.IsNullOrWhiteSpace);
            return ids;
        }

        private void AddGroup(string name, List<string> ids)
        {
            // Every group gets the colour OrangeRed. AddGeneGroup's result is not checked, so
            // ApplyChanges runs either way.
            Report.AddGeneGroup(name, new GeneGroupInfo(name, ids, System.Windows.Media.Colors.OrangeRed));
        }

        private void OnDelete(object sender, EventArgs e)
        {
            string name = this.listBox1.SelectedItem as string;
            if (name == null) return;

            // Deselecting first matters because a selected name that is no longer in the
            // dictionary yields no genes. Under AND, that would empty the whole selection.
            Report.DelSelectGeneGroup(name);
            Report.geneGroupDict.Remove(name);
            ApplyChanges();
        }

        /// <summary>
        /// The pathway picker hands over the ticked pathways through its FormSendEvent.
        /// </summary>
        private void OnPathway(object sender, EventArgs e)
        {
            ExcelAddIn1.Control.Pathway_proto pathway = new ExcelAddIn1.Control.Pathway_proto();
            pathway.FormSendEvent += OnPathwaySend;

            System.Windows.Window window = new System.Windows.Window();
            window.Title = "Pathway";
            window.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            window.Content = pathway;
            window.ShowDialog();
        }

        /// <summary>
        /// One gene group per pathway, named after it. Each entry reads "catalogue+name+genes",
        /// the genes being the gene symbols of the pathway's list, separated by commas.
        /// </summary>
        private void OnPathwaySend(List<string> data)
        {
            foreach (string entry in data)
            {
                // parts[1] is the pathway name and parts[2] its gene list. An entry with fewer
                // than three parts throws.
                string[] parts = entry.Split('+');
                List<string> symbols = QuickGoManager.PCR_GetSymbolFromQuickGoFile(parts[2]);
                AddGroup(parts[1], GetIDsOfSymbols(Report, symbols));
            }
            // Changes are applied once, after all pathways have been added.
            ApplyChanges();
        }

        /// <summary>
        /// A group holds the report's IDs (PrimaryKey), so each gene symbol is looked up in the
        /// report's gene symbol column, as a QuickGO file is on older reports.
        /// </summary>
        public static List<string> GetIDsOfSymbols(BaseReport report, List<string> symbols)
        {
            // Each table row whose symbol is in the list gives its key, so a symbol on two rows
            // yields two IDs. Symbols missing from the table give none.
            return report.GetDataTable().AsEnumerable()
                .Where(row => symbols.Contains(row[report.GetGeneSymbol()] as string))
                .Select(row => row[report.PrimaryKey] as string)
                .ToList();
        }

        /// <summary>
        /// Stores the changed report data in the workbook, then refreshes this list and the gene
        /// group menus.
        /// </summary>
        private void ApplyChanges()
        {
            // The data is stored before the list and menus are refreshed.
            Report.ApplyChangedReportData();
            UpdateList();
            // If nothing subscribes to the event, the menus are simply not refreshed.
            ExDEGAEventManager.UpdateGeneGroupEvent?.Invoke();
        }

        private void OnClose(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.listBox1 = new ListBox();
            this.panel1 = new FlowLayoutPanel();
            this.label1 = new Label();
            this.nameBox = new TextBox();
            this.label2 = new Label();
            this.idBox = new TextBox();
            this.addButton = new Button();
            this.pathwayButton = new Button();
            this.deleteButton = new Button();
            this.closeButton = new Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.Dock = DockStyle.Fill;
            this.listBox1.Name = "listBox1";
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.nameBox);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.idBox);
            this.panel1.Controls.Add(this.addButton);
            this.panel1.Controls.Add(this.pathwayButton);
            this.panel1.Controls.Add(this.deleteButton);
            this.panel1.Controls.Add(this.closeButton);
            this.panel1.Name = "panel1";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Name = "label1";
            this.label1.Text = "Name";
            // 
            // nameBox
            // 
            this.nameBox.Name = "nameBox";
            this.nameBox.Width = 150;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Name = "label2";
            this.label2.Text = "IDs (one a line)";
            // 
            // idBox
            // 
            this.idBox.AcceptsReturn = true;
            this.idBox.Multiline = true;
            this.idBox.Name = "idBox";
            this.idBox.ScrollBars = ScrollBars.Vertical;
            this.idBox.Size = new System.Drawing.Size(150, 100);
            // 
            // addButton
            // 
            this.addButton.Name = "addButton";
            this.addButton.Text = "Add";
            this.addButton.Click += new System.EventHandler(this.OnAdd);
            // 
            // pathwayButton
            // 
            this.pathwayButton.Name = "pathwayButton";
            this.pathwayButton.Text = "Pathway...";
            this.pathwayButton.Click += new System.EventHandler(this.OnPathway);
            // 
            // deleteButton
            // 
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Text = "Delete";
            this.deleteButton.Click += new System.EventHandler(this.OnDelete);
            // 
            // closeButton
            // 
            this.closeButton.Name = "closeButton";
            this.closeButton.Text = "Close";
            this.closeButton.Click += new System.EventHandler(this.OnClose);
            // 
            // GeneCategorySettingTool
            // 
            this.ClientSize = new System.Drawing.Size(480, 400);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.panel1);
            this.Name = "GeneCategorySettingTool";
            this.Text = "Gene Category Settings";
            this.Load += new System.EventHandler(this.OnLoad);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private ListBox listBox1;
        private FlowLayoutPanel panel1;
        private Label label1;
        private TextBox nameBox;
        private Label label2;
        private TextBox idBox;
        private Button addButton;
        private Button pathwayButton;
        private Button deleteButton;
        private Button closeButton;
    }
}
