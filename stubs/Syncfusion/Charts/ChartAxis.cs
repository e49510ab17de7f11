// Stand-in for Syncfusion's WPF chart axes: plain WPF controls with the members this add-in uses (the header, and
// the numerical axis' minimum and maximum). SfChart works out an axis' range from the series it holds.
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.Charts
{
    /// <summary>
    /// The common base of the axes. Set as SfChart.PrimaryAxis it is horizontal, as SecondaryAxis vertical.
    /// </summary>
    public abstract class ChartAxis : Control
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            nameof(Header), typeof(object), typeof(ChartAxis), new PropertyMetadata(null));

        /// <summary>
        /// The axis' title.
        /// </summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
    }

    /// <summary>
    /// A value axis, ranging from the smallest to the largest value the series hold along it, unless
    /// <see cref="Minimum"/> or <see cref="Maximum"/> is set.
    /// </summary>
    public class NumericalAxis : ChartAxis
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(double?), typeof(NumericalAxis), new PropertyMetadata(null));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(double?), typeof(NumericalAxis), new PropertyMetadata(null));

        /// <summary>
        /// The start of the axis range; null (the default) for the smallest value in the series.
        /// </summary>
        public double? Minimum
        {
            get { return (double?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// The end of the axis range; null (the default) for the largest value in the series.
        /// </summary>
        public double? Maximum
        {
            get { return (double?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
    }

    /// <summary>
    /// A category axis: item i of a series sits in slot i.
    /// </summary>
    public class CategoryAxis : ChartAxis
    {
    }
}
