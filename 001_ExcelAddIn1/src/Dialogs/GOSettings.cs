/*
 * A Windows Forms dialog that lists the current report's QuickGO gene groups and lets the user add
 * one from a file or delete the selected one. Each change goes through the report, then through
 * ApplyChanges, which stores it, rebuilds the list and raises the gene-group update event. The
 * report is looked up from the add-in on each access, so the dialog works on whichever report is
 * current, and the constructor reads it at once to fill the list.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ExcelAddIn1.Dialogs
{
    /// <summary>
    /// Gene group settings of a version 1 or 2 report: adds a QuickGO gene group from a QuickGO
    /// export file and deletes one, and keeps the change in the report.
    /// </summary>
    public class GOSettings : System.Windows.Forms.Form
    {
        /// <summary>
        /// Read anew on each use rather than kept in a field.
        /// </summary>
        private BaseReport report
        {
            get { return Globals.ExDEGAAddIn.CurrentReport; }
        }

        public GOSettings()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which creates listBox1.
            UpdateList();
        }

        private void UpdateList()
        {
            // Cleared first so that a refresh after a change does not list names twice.
            this.listBox1.Items.Clear();
            foreach (string name in report.QuickGos)
            {
                this.listBox1.Items.Add(name);
            }
        }

        /// <summary>
        /// Without a typed name the group takes the name of the file.
        /// </summary>
        private void OnAdd(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // Cancelling the file dialog leaves the report unchanged.
            if (dialog.ShowDialog(this) != DialogResult.OK) return;

            // For example, an empty name box and the file kinase.tsv give the group name "kinase".
            string name = this.textBox1.Text.Length > 0 ? this.textBox1.Text : Path.GetFileNameWithoutExtension(dialog.FileName);
            // Only a true result stores and refreshes; BaseReport's version returns false, so a
            // report that does not override it changes nothing.
            if (report.AddGeneGroupWithQuickGo(name, dialog.FileName))
            {
                ApplyChanges();
            }
        }

        private void OnDelete(object sender, EventArgs e)
        {
            string name = this.listBox1.SelectedItem as string;
            // With no item selected there is nothing to delete.
            if (name == null) return;

            // The group is taken out of the selection before it is deleted, so the selection no
            // longer names it.
            report.DelSelectGeneGroup(name);
            report.DelGeneGroupWithQuickGo(name);
            ApplyChanges();
        }

        /// <summary>
        /// Stores the changed report data in the workbook, then refreshes this list and the gene
        /// group menus.
        /// </summary>
        private void ApplyChanges()
        {
            report.ApplyChangedReportData();
            UpdateList();
            // The ?. skips the call when nothing has subscribed.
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
            this.textBox1 = new TextBox();
            this.addButton = new Button();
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
            this.panel1.Controls.Add(this.textBox1);
            this.panel1.Controls.Add(this.addButton);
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
            // textBox1
            // 
            this.textBox1.Name = "textBox1";
            this.textBox1.Width = 150;
            // 
            // addButton
            // 
            this.addButton.Name = "addButton";
            this.addButton.Text = "Add...";
            this.addButton.Click += new System.EventHandler(this.OnAdd);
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
            // GOSettings
            // 
            this.ClientSize = new System.Drawing.Size(480, 300);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.panel1);
            this.Name = "GOSettings";
            this.Text = "QuickGO Settings";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private ListBox listBox1;
        private FlowLayoutPanel panel1;
        private Label label1;
        private TextBox textBox1;
        private Button addButton;
        private Button deleteButton;
        private Button closeButton;
    }
}
