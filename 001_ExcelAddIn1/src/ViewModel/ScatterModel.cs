/*
 * Holds one X/Y value pair of a scatter series; each setter raises a change notification with the
 * property's name so bound chart points update.
 */
using Syncfusion.Windows.Shared;

namespace ExcelAddIn1.ViewModel
{
    public class ScatterModel : NotificationObject
    {
        double xValue;

        public double XValue
        {
            get
            { return xValue; }
            set
            {
                xValue = value;

                RaisePropertyChanged("XValue");
            }
        }

        double yValue;

        public double YValue
        {
            get { return yValue; }
            set
            {
                yValue = value;

                RaisePropertyChanged("YValue");
            }
        }
    }
}
