/*
 * Sets IsReapeat once, at creation, from the current report's analysis type: true for Repeat,
 * Repeat_One and Repeat_Two, and false otherwise. Any exception, such as having no current report,
 * is swallowed and leaves it false.
 */
using System;

namespace ExcelAddIn1.ViewModel
{
    public class GraphMenuViewModel : Syncfusion.Windows.Shared.NotificationObject
    {
        public bool isReapeat;
        public bool IsReapeat
        {
            get
            {
                return isReapeat;
            }
            set
            {
                isReapeat = value;
                this.RaisePropertyChanged("IsReapeat");
            }
        }

        public GraphMenuViewModel()
        {
            try
            {
                ReportInfo info = Globals.ExDEGAAddIn.CurrentReport.Info;
                
                IsReapeat = (info.AnalysisType == AnalysisType.Repeat || info.AnalysisType == AnalysisType.Repeat_One || info.AnalysisType == AnalysisType.Repeat_Two);
            }
            catch (Exception)
            {

            }
            

        }
    }
}
