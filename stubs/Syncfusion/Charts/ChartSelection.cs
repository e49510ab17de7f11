// Stand-in for Syncfusion's WPF chart selection and colouring types (behaviours, segments, selection event data,
// colour model): plain WPF classes with the members this add-in uses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace Syncfusion.UI.Xaml.Charts
{
    /// <summary>
    /// The common base of chart behaviours, which go into SfChart.Behaviors.
    /// </summary>
    public abstract class ChartBehavior : DependencyObject
    {
    }

    /// <summary>
    /// Lets a click on a data point select it (see SfChart.SelectionChanged).
    /// </summary>
    public class ChartSelectionBehavior : ChartBehavior
    {
        public static readonly DependencyProperty EnableSegmentSelectionProperty = DependencyProperty.Register(
            nameof(EnableSegmentSelection), typeof(bool), typeof(ChartSelectionBehavior), new PropertyMetadata(true));

        /// <summary>
        /// Whether clicking a data point selects it; true by default.
        /// </summary>
        public bool EnableSegmentSelection
        {
            get { return (bool)GetValue(EnableSegmentSelectionProperty); }
            set { SetValue(EnableSegmentSelectionProperty, value); }
        }
    }

    /// <summary>
    /// The chart's behaviours.
    /// </summary>
    public class ChartBehaviorsCollection : ObservableCollection<ChartBehavior>
    {
    }

    /// <summary>
    /// A drawn piece of a series. For pie and column series it is one item; for the fast series it is the whole
    /// series, and <see cref="Item"/> holds all the items as a List&lt;object&gt;.
    /// </summary>
    public class ChartSegment
    {
        public object Item { get; set; }

        public ChartSeries Series { get; set; }
    }

    /// <summary>
    /// Data of SfChart.SelectionChanged. On a cleared selection SelectedIndex is -1 and there is no series or
    /// segment.
    /// </summary>
    public class ChartSelectionChangedEventArgs : EventArgs
    {
        public bool IsDataPointSelection { get; set; }

        public ChartSeries SelectedSeries { get; set; }

        public ChartSegment SelectedSegment { get; set; }

        public int SelectedIndex { get; set; } = -1;
    }

    /// <summary>
    /// Brushes for a series' points, indexed like the series' items.
    /// </summary>
    public class ChartColorModel
    {
        public List<Brush> CustomBrushes { get; } = new List<Brush>();
    }
}
