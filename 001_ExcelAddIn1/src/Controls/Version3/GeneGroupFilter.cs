/*
 * Gene-group filter fed by the report's geneGroupDict: settings open a modeless category tool
 * bound to the same report, and the group list is the dictionary's values.
 */
namespace ExcelAddIn1.Controls.Version3
{
    public class GeneGroupFilter : IGeneGroupFilter
    {
        private BaseReport report;

        public GeneGroupFilter(BaseReport report)
        {
            this.report = report;
        }

        void IGeneGroupFilter.OpenGeneGroupSettings()
        {
            Dialogs.GeneCategorySettingTool setting = new Dialogs.GeneCategorySettingTool();
            setting.Report = report;
            // Show is modeless, so this returns while the tool stays open.
            setting.Show(Globals.ExDEGAAddIn.Application as System.Windows.Forms.IWin32Window);
        }

        System.Collections.IEnumerable IGeneGroupFilter.GetGeneGroupList()
        {
            // A null report, null dictionary or empty dictionary all return null.
            if (report?.geneGroupDict?.Count > 0) {
                return report.geneGroupDict.Values;
            }
            return null;
        }
    }
}
