/*
 * Opens a gene graph for the IDs typed in IDText, keeping only lines that match a key of the
 * current report. OpenGeneGraph splits the text into lines, loads the report's keys into a static
 * list and removes blank or unknown lines with IsBlankOrUnknown, which reads that list, so the
 * list must be loaded before the filter runs.
 */
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ExcelAddIn1.ViewModel
{
    public class SelectedGeneGraphViewModel : NotificationObject
    {
        /// <summary>
        /// Static, so it is shared by all instances and holds the keys from the most recent
        /// OpenGeneGraph call.
        /// </summary>
        private static List<string> matchingGenes = null;
        private string idContent = string.Empty;
        public string IDText
        {
            get
            {
                return idContent;
            }
            set
            {
                idContent = value;
                RaisePropertyChanged("IDText");
            }
        }

        public void OpenGeneGraph()
        {
            BaseReport report = Globals.ExDEGAAddIn.CurrentReport;
            // With no current report the method does nothing and shows no message.
            if (report == null)
                return;
            IReportGeneGraph reportGeneGraph = report as IReportGeneGraph;
            if (reportGeneGraph == null)
            {
                MessageBox.Show("이 레포트는 유전자 그래프가 지원되지 않습니다.", "ExDEGA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                string text = IDText;
                // Removing carriage returns first lets both CRLF and LF text split into clean
                // lines.
                text = text.Replace("\r", string.Empty);
                List<string> ids = new List<string>(text.Split(new char[] { '\n' }));
                matchingGenes = report.GetKeyData(false);

                ids.RemoveAll(IsBlankOrUnknown);

                // When every line was removed, the report's own error message is shown instead of
                // a graph.
                if (ids.Count > 0)
                    Globals.ExDEGAAddIn.OpenGeneGraph(ids);
                else
                {
                    MessageBox.Show(reportGeneGraph.ErrorMessage, "ExDEGA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// Returns true for any string to discard: blank, whitespace, or absent
        /// from matchingGenes.
        /// </summary>
        private static bool IsBlankOrUnknown(string s)
        {
            // IsNullOrWhiteSpace already covers null and empty, so both tests together reject only
            // blank lines.
            if ((!string.IsNullOrEmpty(s)) && (!string.IsNullOrWhiteSpace(s)))
            {
                // List Contains compares strings exactly and by case, so an ID with a trailing
                // space or another case is dropped.
                if (!matchingGenes.Contains(s))
                    return true;
                else return false;
            }
            return true;
        }
    }
}
