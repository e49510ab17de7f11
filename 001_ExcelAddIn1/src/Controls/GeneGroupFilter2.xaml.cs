/*
 * Lists the current report's gene groups as check boxes and passes the user's choices on. OnLoaded
 * must run after construction: it takes the add-in's current report, picks a version-specific
 * controller and item template from the report's version string, then fills the list through that
 * controller. Checking or unchecking a box raises SelectedGeneGroupEvent with the box's content
 * and its state. The AND/OR buttons set the report's filter type, and the all-genes button reloads
 * the list and raises the global and local reset events. While the control is loaded, the global
 * gene-group update event reloads the list.
 */
using ExcelAddIn1.Dialogs;
using System.Windows.Controls;

namespace ExcelAddIn1.Controls
{
    public partial class GeneGroupFilter2 : System.Windows.Controls.UserControl
    {
        public enum Mode
        {
            EMode_Normal,
            EMode_VennDiagram,
        }

        private bool isReportUpdaterOpen = false;
        public System.Action SelectRemoveEvent;
        public System.Action<string, bool> SelectedGeneGroupEvent;

        private BaseReport report;
        /// <summary>
        /// Assigned only in OnLoaded, and only for report versions 1.0 to 4.0; any other version
        /// leaves it unchanged.
        /// </summary>
        private IGeneGroupFilter Controller;

        public GeneGroupFilter2()
        {
            InitializeComponent();

            DataContext = this;

            // Subscribed only while shown, so a closed control is released and not refreshed.
            Loaded += (s, e) => ExDEGAEventManager.UpdateGeneGroupEvent += OnUpdateGeneGroup;
            Unloaded += (s, e) => ExDEGAEventManager.UpdateGeneGroupEvent -= OnUpdateGeneGroup;
        }

        public void SetMode(Mode mode)
        {
            if (mode == Mode.EMode_VennDiagram)
            {
                // Hidden keeps the button's layout space, while Collapsed removes it, so only this
                // button still takes up room in Venn diagram mode.
                this.AllGeneButton.Visibility = System.Windows.Visibility.Hidden;
                this.GGSettingButton.Visibility = System.Windows.Visibility.Collapsed;
                this.ReportUpdateButton.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.AllGeneButton.Visibility = System.Windows.Visibility.Visible;
                this.GGSettingButton.Visibility = System.Windows.Visibility.Visible;
                this.ReportUpdateButton.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void OnUpdateGeneGroup()
        {
            InitGeneGroupList();
        }

        public void OnLoaded()
        {
            report = Globals.ExDEGAAddIn.CurrentReport;

            // Versions 1.0 and 2.0 share one controller and template (GeneGroupItem1), and 3.0 and
            // 4.0 share the other (GeneGroupItem2). Any other string falls to default and sets
            // neither.
            switch (report.Info.Version)
            {
                case "1.0":
                case "2.0":
                    Controller = new Version2.GeneGroupFilter(report);
                    this.goGroupList.ItemTemplate = (System.Windows.DataTemplate)this.FindResource("GeneGroupItem1");
                    break;
                case "3.0":
                case "4.0":
                    Controller = new Version3.GeneGroupFilter(report);
                    this.goGroupList.ItemTemplate = (System.Windows.DataTemplate)this.FindResource("GeneGroupItem2");
                    break;
                default:
                    break;
            }

            InitGeneGroupList();
        }

        void OnReportUpdate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Stops a second update dialog from opening while one is up. OnUpdateToolClosed clears
            // the flag when the dialog's Closed event fires.
            if (isReportUpdaterOpen) return;

            isReportUpdaterOpen = true;
            ReportUpdateTool dialog = new ReportUpdateTool();
            dialog.Closed += OnUpdateToolClosed;
            dialog.Report = report;
            dialog.ShowDialog(Globals.ExDEGAAddIn.Application as System.Windows.Forms.IWin32Window);
        }

        void OnUpdateToolClosed()
        {
            isReportUpdaterOpen = false;
        }

        void OnAllGenes_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The list is reloaded first, and then the global AllGeneEvent is raised before the
            // control's own SelectRemoveEvent.
            this.InitGeneGroupList();

            ExDEGAEventManager.AllGeneEvent?.Invoke();

            this.SelectRemoveEvent?.Invoke();
        }

        void OnAnd_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Also runs during InitializeComponent, since the XAML starts the AND button checked,
            // as the report starts; report is still null then, so this returns before OnLoaded
            // sets it.
            if (report == null) return;

            report.GeneGroupFilterType = FilterType.AND;

            // The report is refreshed only when two or more groups are selected. For example, with
            // one group selected, switching to AND just records the type and triggers no Update.
            if (report.SelectedGeneGroupCount >= 2)
            {
                ((IReportController)report).Update(FoldType.Both);
            }
        }

        void OnOr_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (report == null) return;

            report.GeneGroupFilterType = FilterType.OR;

            if (report.SelectedGeneGroupCount >= 2)
            {
                ((IReportController)report).Update(FoldType.Both);
            }
        }

        void OnGeneGroup_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (report == null) return;

            CheckBox checkbox = sender as CheckBox;
            // IsChecked is nullable; a null (indeterminate) state is reported the same as
            // unchecked, with false.
            if (checkbox.IsChecked.HasValue && checkbox.IsChecked.Value)
            {
                string name = checkbox.Content.ToString();
                this.SelectedGeneGroupEvent?.Invoke(name, true);
            }
            else
            {
                string name = checkbox.Content.ToString();
                this.SelectedGeneGroupEvent?.Invoke(name, false);
            }
        }

        void OnOpenGeneGroupSettings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Controller.OpenGeneGroupSettings();
        }

        public void InitGeneGroupList()
        {
            UpdateGeneGroupList();
        }

        public void UpdateGeneGroupList(System.Collections.IEnumerable list = null)
        {
            if (list == null)
            {
                list = Controller.GetGeneGroupList();
            }

            // Clearing ItemsSource first means that assigning the same collection instance again
            // still counts as a change, so the list rebuilds. If the controller returns null, the
            // list is left empty.
            this.goGroupList.ItemsSource = null;
            if (list != null)
                this.goGroupList.ItemsSource = list;
        }
    }
}
