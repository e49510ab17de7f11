/*
 * Holds one X/Y point of a line series; each setter raises a change notification under the
 * property's name so bound chart elements refresh.
 */
using Syncfusion.Windows.Shared;

namespace ExcelAddIn1.ViewModel
{
    public class LineModel : NotificationObject
    {
        double x;

        public double X
        {
            get { return x; }
            set
            {
                x = value;

                RaisePropertyChanged("X");
            }
        }

        double y;

        public double Y
        {
            get { return y;}
            set
            {
                y = value;

                RaisePropertyChanged("Y");
            }
        }
    }
}
