// Stand-in for Syncfusion's WPF chart axes: plain WPF controls with the members this add-in uses (none beyond the
// types). SfChart works out an axis' range from the series it holds.
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.Charts
{
    /// <summary>
    /// The common base of the axes. Set as SfChart.PrimaryAxis it is horizontal, as SecondaryAxis vertical.
    /// </summary>
    public abstract class ChartAxis : Control
    {
    }

    /// <summary>
    /// A value axis, ranging from the smallest to the largest value the series hold along it.
    /// </summary>
    public class NumericalAxis : ChartAxis
    {
    }

    /// <summary>
    /// A category axis: item i of a series sits in slot i.
    /// </summary>
    public class CategoryAxis : ChartAxis
    {
    }
}
