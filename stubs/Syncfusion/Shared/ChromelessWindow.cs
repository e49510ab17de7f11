// Stand-in for Syncfusion's ChromelessWindow (Syncfusion.Windows.Shared): a plain WPF Window, with the members this
// add-in uses (none beyond Window's).
using System.Windows;

namespace Syncfusion.Windows.Shared
{
    /// <summary>
    /// A window; here with the standard window frame.
    /// </summary>
    public class ChromelessWindow : Window
    {
    }
}
