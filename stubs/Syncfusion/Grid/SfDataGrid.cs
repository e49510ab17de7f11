// Stand-in for Syncfusion's WPF data grid (SfDataGrid) and its selection event data: plain WPF classes with the
// members this add-in uses. The add-in only places and names the grid; it binds no data to it.
using System;
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.Grid
{
    /// <summary>
    /// A data grid; here an empty control.
    /// </summary>
    public class SfDataGrid : Control
    {
    }

    /// <summary>
    /// Data of a grid selection change.
    /// </summary>
    public class GridSelectionChangedEventArgs : EventArgs
    {
    }
}
