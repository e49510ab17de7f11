// Stand-in for Syncfusion's WPF chart series (pie, column, fast scatter and fast line): plain WPF controls holding
// the series' data settings, with the members this add-in uses. They draw nothing; SfChart reads their data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syncfusion.UI.Xaml.Charts
{
    /// <summary>
    /// The common base of the series. The chart sets <see cref="Chart"/> when the series is added to it.
    /// </summary>
    public abstract class ChartSeries : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries),
            new PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty XBindingPathProperty = DependencyProperty.Register(
            nameof(XBindingPath), typeof(string), typeof(ChartSeries), new PropertyMetadata(null, OnDataChanged));

        public static readonly DependencyProperty YBindingPathProperty = DependencyProperty.Register(
            nameof(YBindingPath), typeof(string), typeof(ChartSeries), new PropertyMetadata(null, OnDataChanged));

        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            nameof(Label), typeof(string), typeof(ChartSeries), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
            nameof(SelectedIndex), typeof(int), typeof(ChartSeries),
            new PropertyMetadata(-1, OnSelectedIndexChanged));

        public static readonly DependencyProperty ColorModelProperty = DependencyProperty.Register(
            nameof(ColorModel), typeof(ChartColorModel), typeof(ChartSeries), new PropertyMetadata(null));

        public static readonly DependencyProperty InteriorProperty = DependencyProperty.Register(
            nameof(Interior), typeof(Brush), typeof(ChartSeries), new PropertyMetadata(null));

        /// <summary>
        /// The data items, one per point (or slice, or column). Adding or removing items is seen by the chart;
        /// a value changed inside an item is seen once the items or the series change.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The item property holding the x value.
        /// </summary>
        public string XBindingPath
        {
            get { return (string)GetValue(XBindingPathProperty); }
            set { SetValue(XBindingPathProperty, value); }
        }

        /// <summary>
        /// The item property holding the y value.
        /// </summary>
        public string YBindingPath
        {
            get { return (string)GetValue(YBindingPathProperty); }
            set { SetValue(YBindingPathProperty, value); }
        }

        /// <summary>
        /// The series' name, as shown in a legend.
        /// </summary>
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// The index of the selected item, -1 for none. A change raises the chart's SelectionChanged.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Per-point brushes: CustomBrushes[i] is for the i-th item.
        /// </summary>
        public ChartColorModel ColorModel
        {
            get { return (ChartColorModel)GetValue(ColorModelProperty); }
            set { SetValue(ColorModelProperty, value); }
        }

        /// <summary>
        /// The series' brush.
        /// </summary>
        public Brush Interior
        {
            get { return (Brush)GetValue(InteriorProperty); }
            set { SetValue(InteriorProperty, value); }
        }

        internal SfChart Chart { get; set; }

        /// <summary>
        /// The items of ItemsSource, in order (empty when it is null).
        /// </summary>
        internal List<object> GetItems()
        {
            var items = new List<object>();
            if (ItemsSource != null)
            {
                foreach (object item in ItemsSource)
                {
                    items.Add(item);
                }
            }

            return items;
        }

        /// <summary>
        /// The segment reported when the item at <paramref name="index"/> is selected: that item.
        /// </summary>
        internal virtual ChartSegment CreateSegment(List<object> items, int index)
        {
            return new ChartSegment { Item = items[index], Series = this };
        }

        /// <summary>
        /// The numeric value of the item's property <paramref name="path"/> (dotted paths allowed), NaN when it
        /// is missing or not a number.
        /// </summary>
        internal static double ReadValue(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
            {
                return double.NaN;
            }

            object value = item;
            foreach (string name in path.Split('.'))
            {
                if (value == null)
                {
                    return double.NaN;
                }

                PropertyDescriptor property = TypeDescriptor.GetProperties(value).Find(name, false);
                if (property == null)
                {
                    return double.NaN;
                }

                value = property.GetValue(value);
            }

            return ToDouble(value);
        }

        /// <summary>
        /// A number, or a date as an OLE date, as a double; NaN for anything else.
        /// </summary>
        internal static double ToDouble(object value)
        {
            if (value is DateTime date)
            {
                return date.ToOADate();
            }

            if (value is IConvertible convertible && !(value is string))
            {
                try
                {
                    return convertible.ToDouble(CultureInfo.InvariantCulture);
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException
                    || ex is OverflowException)
                {
                    return double.NaN;
                }
            }

            return double.NaN;
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (ChartSeries)d;
            if (e.OldValue is INotifyCollectionChanged oldItems)
            {
                oldItems.CollectionChanged -= series.OnItemsCollectionChanged;
            }

            if (e.NewValue is INotifyCollectionChanged newItems)
            {
                newItems.CollectionChanged += series.OnItemsCollectionChanged;
            }

            series.Chart?.InvalidateRanges();
        }

        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ChartSeries)d).Chart?.InvalidateRanges();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Chart?.InvalidateRanges();
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (ChartSeries)d;
            series.Chart?.OnSeriesSelectedIndexChanged(series, (int)e.NewValue);
        }
    }

    /// <summary>
    /// A pie: one slice per item; a selected slice's segment is its item.
    /// </summary>
    public class PieSeries : ChartSeries
    {
    }

    /// <summary>
    /// Columns: one column per item; a selected column's segment is its item.
    /// </summary>
    public class ColumnSeries : ChartSeries
    {
    }

    /// <summary>
    /// A scatter series drawn as one bitmap: the whole series is one segment, so a selected point's segment holds
    /// all the items (a List&lt;object&gt;) and the event's SelectedIndex picks the point.
    /// </summary>
    public class FastScatterBitmapSeries : ChartSeries
    {
        internal override ChartSegment CreateSegment(List<object> items, int index)
        {
            return new ChartSegment { Item = items, Series = this };
        }
    }

    /// <summary>
    /// A polyline through the items: one segment holding all the items (a List&lt;object&gt;).
    /// </summary>
    public class FastLineSeries : ChartSeries
    {
        internal override ChartSegment CreateSegment(List<object> items, int index)
        {
            return new ChartSegment { Item = items, Series = this };
        }
    }

    /// <summary>
    /// The chart's series, in drawing order.
    /// </summary>
    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }
}
