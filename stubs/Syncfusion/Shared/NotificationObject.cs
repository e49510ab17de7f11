// Stand-in for Syncfusion's NotificationObject (Syncfusion.Windows.Shared): the base of the add-in's view models,
// with the members this add-in uses. It touches no WPF type, so view models deriving from it load under Mono.
using System.ComponentModel;

namespace Syncfusion.Windows.Shared
{
    /// <summary>
    /// An INotifyPropertyChanged base class.
    /// </summary>
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for <paramref name="propertyName"/>.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
