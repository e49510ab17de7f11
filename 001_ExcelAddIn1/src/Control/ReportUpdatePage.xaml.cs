/*
 * Code-behind for a page that starts a report update. The click handler calls ReportUpdate, which
 * forwards to the report only when the assigned Report implements IReportUpdater and reports
 * itself updateable. InitPage resets the page to button shown and progress bar collapsed, and is
 * meant to run each time the page is shown. PropertyChanged is raised through a private helper
 * only when handlers are attached.
 */
using ExcelAddIn1.Commands;
using System.ComponentModel; 
using System.Windows;
using Syncfusion.UI.Xaml.Charts;
using System.Windows.Controls;


namespace ExcelAddIn1.Control
{
    /// <summary>
    /// ReportUpdatePage.xaml の相互作用ロジック
    /// </summary>
    public partial class ReportUpdatePage : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// A report without IReportUpdater, or one that is not updateable, is left as it is by
        /// ReportUpdate.
        /// </summary>
        public BaseReport Report { get; set; }

        public ReportUpdatePage()
        {
            InitializeComponent();
        }
        private void OnReportUpdate(object sender, RoutedEventArgs e)
        {
            ReportUpdate();
        }

        /// <summary>
        /// ページ初期化処理.<br/>
        /// 画面表示ごとに呼び出す想定.<br/>
        /// </summary>
        public void InitPage()
        {
            mButton.Visibility = Visibility.Visible;
            mProgressBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// レポートアップデート処理.<br/>
        /// </summary>
        public void ReportUpdate()
        {
            // A null Report, or one not implementing IReportUpdater, gives null here, so nothing
            // happens.
            var updater = Report as IReportUpdater;

            if (updater != null && updater.IsUpdateable())
            {
                updater.UpdateReport();
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
