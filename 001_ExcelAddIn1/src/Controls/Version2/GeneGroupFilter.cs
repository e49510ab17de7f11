/*
 * Gene-group filter fed by the report's quick GO list: opening settings shows a modal GO settings
 * dialog, and the group list wraps each GO name in a gray GeneGroupInfo.
 */
namespace ExcelAddIn1.Controls.Version2
{
    public class GeneGroupFilter : IGeneGroupFilter
    {
        private IReportGOGraph report;

        public GeneGroupFilter(BaseReport report)
        {
            // The "as" cast gives null when the report does not implement IReportGOGraph, and the
            // group list is then null.
            this.report = report as IReportGOGraph;
        }

        void IGeneGroupFilter.OpenGeneGroupSettings()
        {
            Dialogs.GOSettings goSettings = new Dialogs.GOSettings();
            goSettings.ShowDialog(Globals.ExDEGAAddIn.Application as System.Windows.Forms.IWin32Window);
        }

        System.Collections.IEnumerable IGeneGroupFilter.GetGeneGroupList()
        {
            // A null report, null QuickGos or an empty list all return null, not an empty list.
            if (report?.QuickGos?.Count > 0) {
                System.Collections.Generic.List<GeneGroupInfo> list = new System.Collections.Generic.List<GeneGroupInfo>();
                foreach (string goName in report.QuickGos) {
                    list.Add(new GeneGroupInfo(goName, null, System.Windows.Media.Colors.Gray));
                }
                return list;
            }
            return null;
        }
    }
}
