// Stand-in for Syncfusion's WPF chart control (SfChart): a plain WPF Control with the members this add-in uses.
// It keeps the chart's data model (series, axes, behaviours, annotations), maps values to pixels linearly between
// the axis range and the control's size, raises SelectionChanged, lets draggable annotations be dragged, and
// prints. It draws no series, axes or annotations.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace Syncfusion.UI.Xaml.Charts
{
    /// <summary>
    /// A chart. Series written as direct children in XAML go into <see cref="Series"/>; the series, the axes and
    /// the annotations are its logical children, so they inherit its DataContext and their bindings resolve.
    /// </summary>
    [ContentProperty("Series")]
    public class SfChart : Control
    {
        /// <summary>
        /// Distance in pixels within which a click selects a data point.
        /// </summary>
        private const double HitDistance = 5;

        public static readonly DependencyProperty PrimaryAxisProperty = DependencyProperty.Register(
            nameof(PrimaryAxis), typeof(ChartAxis), typeof(SfChart),
            new PropertyMetadata(null, OnChildPropertyChanged));

        public static readonly DependencyProperty SecondaryAxisProperty = DependencyProperty.Register(
            nameof(SecondaryAxis), typeof(ChartAxis), typeof(SfChart),
            new PropertyMetadata(null, OnChildPropertyChanged));

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            nameof(Header), typeof(object), typeof(SfChart), new PropertyMetadata(null));

        private readonly List<object> logicalChildren = new List<object>();
        private readonly Dictionary<ChartAxis, AxisRange> ranges = new Dictionary<ChartAxis, AxisRange>();
        private ShapeAnnotation draggedAnnotation;
        private Point lastDragPoint;

        public SfChart()
        {
            Series = new ChartSeriesCollection();
            Series.CollectionChanged += OnChildCollectionChanged;
            Behaviors = new ChartBehaviorsCollection();
            Annotations = new AnnotationCollection();
            Annotations.CollectionChanged += OnChildCollectionChanged;
        }

        /// <summary>
        /// Raised when a data point is selected (or the selection is cleared) on one of the series: by a click
        /// near the point, or by setting the series' SelectedIndex. The sender is the chart.
        /// </summary>
        public event EventHandler<ChartSelectionChangedEventArgs> SelectionChanged;

        /// <summary>
        /// The horizontal axis.
        /// </summary>
        public ChartAxis PrimaryAxis
        {
            get { return (ChartAxis)GetValue(PrimaryAxisProperty); }
            set { SetValue(PrimaryAxisProperty, value); }
        }

        /// <summary>
        /// The vertical axis.
        /// </summary>
        public ChartAxis SecondaryAxis
        {
            get { return (ChartAxis)GetValue(SecondaryAxisProperty); }
            set { SetValue(SecondaryAxisProperty, value); }
        }

        /// <summary>
        /// The chart's title.
        /// </summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public ChartSeriesCollection Series { get; }

        public ChartBehaviorsCollection Behaviors { get; }

        public AnnotationCollection Annotations { get; }

        protected override IEnumerator LogicalChildren
        {
            get { return logicalChildren.ToList().GetEnumerator(); }
        }

        /// <summary>
        /// The pixel position of <paramref name="value"/> along <paramref name="axis"/>: x from the left edge for
        /// the primary (horizontal) axis, y from the top edge for the secondary (vertical) axis. NaN when the axis
        /// is null.
        /// </summary>
        public double ValueToPoint(ChartAxis axis, double value)
        {
            if (axis == null)
            {
                return double.NaN;
            }

            GetRange(axis, out double minimum, out double maximum, out bool vertical);
            double length = vertical ? ActualHeight : ActualWidth;
            double ratio = (value - minimum) / (maximum - minimum);
            return vertical ? (1 - ratio) * length : ratio * length;
        }

        /// <summary>
        /// The value on <paramref name="axis"/> at <paramref name="point"/> (its X for the primary axis, its Y for
        /// the secondary axis); the inverse of <see cref="ValueToPoint"/>. NaN when the axis is null or the chart
        /// has no size yet.
        /// </summary>
        public double PointToValue(ChartAxis axis, Point point)
        {
            if (axis == null)
            {
                return double.NaN;
            }

            GetRange(axis, out double minimum, out double maximum, out bool vertical);
            double length = vertical ? ActualHeight : ActualWidth;
            if (length <= 0)
            {
                return double.NaN;
            }

            double ratio = vertical ? 1 - point.Y / length : point.X / length;
            return minimum + ratio * (maximum - minimum);
        }

        /// <summary>
        /// Prints the chart, centred and scaled to fit the page, after the print dialog.
        /// </summary>
        public void Print()
        {
            Print(HorizontalAlignment.Center, VerticalAlignment.Center, new Thickness(0), true, false);
        }

        /// <summary>
        /// Prints the chart after the print dialog, placed on the printable area inside <paramref name="margin"/>
        /// by the two alignments, at its own size or scaled to fit, on a portrait or landscape page.
        /// </summary>
        public void Print(HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment,
            Thickness margin, bool scaleToFit, bool landscape)
        {
            var dialog = new PrintDialog();
            if (landscape)
            {
                try
                {
                    System.Printing.PrintTicket ticket = dialog.PrintTicket;
                    if (ticket != null)
                    {
                        ticket.PageOrientation = System.Printing.PageOrientation.Landscape;
                    }
                }
                catch (System.Printing.PrintSystemException)
                {
                    // The orientation is only a preset for the dialog; without a print queue there is none to set.
                }
            }

            if (dialog.ShowDialog() != true || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }

            double availableWidth = Math.Max(0, dialog.PrintableAreaWidth - margin.Left - margin.Right);
            double availableHeight = Math.Max(0, dialog.PrintableAreaHeight - margin.Top - margin.Bottom);
            double scale = scaleToFit ? Math.Min(availableWidth / ActualWidth, availableHeight / ActualHeight) : 1;
            double width = ActualWidth * scale;
            double height = ActualHeight * scale;

            double x = margin.Left;
            if (horizontalAlignment == HorizontalAlignment.Center || horizontalAlignment == HorizontalAlignment.Stretch)
            {
                x += (availableWidth - width) / 2;
            }
            else if (horizontalAlignment == HorizontalAlignment.Right)
            {
                x += availableWidth - width;
            }

            double y = margin.Top;
            if (verticalAlignment == VerticalAlignment.Center || verticalAlignment == VerticalAlignment.Stretch)
            {
                y += (availableHeight - height) / 2;
            }
            else if (verticalAlignment == VerticalAlignment.Bottom)
            {
                y += availableHeight - height;
            }

            var page = new DrawingVisual();
            using (DrawingContext context = page.RenderOpen())
            {
                var brush = new VisualBrush(this) { Stretch = Stretch.Fill };
                context.DrawRectangle(brush, null, new Rect(x, y, width, height));
            }

            dialog.PrintVisual(page, "Chart");
        }

        /// <summary>
        /// Called by a series whose SelectedIndex changed; raises SelectionChanged. A cleared selection (-1) is
        /// reported with no series and no segment; an index outside the items is not reported.
        /// </summary>
        internal void OnSeriesSelectedIndexChanged(ChartSeries series, int newIndex)
        {
            var args = new ChartSelectionChangedEventArgs
            {
                IsDataPointSelection = true,
                SelectedIndex = newIndex
            };

            if (newIndex >= 0)
            {
                List<object> items = series.GetItems();
                if (newIndex >= items.Count)
                {
                    return;
                }

                args.SelectedSeries = series;
                args.SelectedSegment = series.CreateSegment(items, newIndex);
            }

            SelectionChanged?.Invoke(this, args);
        }

        /// <summary>
        /// A transparent surface, so the chart receives the mouse for selection and annotation dragging.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point position = e.GetPosition(this);

            ShapeAnnotation annotation = FindDraggableAnnotation(position);
            if (annotation != null)
            {
                draggedAnnotation = annotation;
                lastDragPoint = position;
                CaptureMouse();
                e.Handled = true;
                return;
            }

            if (Behaviors.OfType<ChartSelectionBehavior>().Any(b => b.EnableSegmentSelection))
            {
                SelectPointAt(position);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (draggedAnnotation == null)
            {
                return;
            }

            Point position = e.GetPosition(this);
            double dx;
            double dy;
            if (draggedAnnotation.CoordinateUnit == CoordinateUnit.Axis)
            {
                dx = PointToValue(PrimaryAxis, position) - PointToValue(PrimaryAxis, lastDragPoint);
                dy = PointToValue(SecondaryAxis, position) - PointToValue(SecondaryAxis, lastDragPoint);
            }
            else
            {
                dx = position.X - lastDragPoint.X;
                dy = position.Y - lastDragPoint.Y;
            }

            if (double.IsNaN(dx) || double.IsNaN(dy))
            {
                return;
            }

            lastDragPoint = position;
            draggedAnnotation.X1 = ChartSeries.ToDouble(draggedAnnotation.X1) + dx;
            draggedAnnotation.X2 = ChartSeries.ToDouble(draggedAnnotation.X2) + dx;
            draggedAnnotation.Y1 = ChartSeries.ToDouble(draggedAnnotation.Y1) + dy;
            draggedAnnotation.Y2 = ChartSeries.ToDouble(draggedAnnotation.Y2) + dy;
            draggedAnnotation.RaiseDragDelta(new AnnotationDragDeltaEventArgs());
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (draggedAnnotation != null)
            {
                draggedAnnotation = null;
                ReleaseMouseCapture();
                e.Handled = true;
            }
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            draggedAnnotation = null;
        }

        /// <summary>
        /// Forgets the axis ranges, so they are worked out again from the series' data when next needed.
        /// </summary>
        internal void InvalidateRanges()
        {
            ranges.Clear();
        }

        private static void OnChildPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SfChart)d;
            chart.SyncLogicalChildren();
            chart.InvalidateRanges();
        }

        private void OnChildCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SyncLogicalChildren();
            if (ReferenceEquals(sender, Series))
            {
                InvalidateRanges();
            }
        }

        /// <summary>
        /// Makes the series, axes and annotations (and only they) the chart's logical children. Collections are
        /// compared by reference, since Clear reports no removed items. An element that already has another
        /// logical parent is left where it is.
        /// </summary>
        private void SyncLogicalChildren()
        {
            var wanted = new List<object>();
            wanted.AddRange(Series);
            if (PrimaryAxis != null)
            {
                wanted.Add(PrimaryAxis);
            }

            if (SecondaryAxis != null)
            {
                wanted.Add(SecondaryAxis);
            }

            wanted.AddRange(Annotations);

            foreach (object child in logicalChildren.ToList())
            {
                if (!wanted.Any(w => ReferenceEquals(w, child)))
                {
                    logicalChildren.Remove(child);
                    RemoveLogicalChild(child);
                    if (child is ChartSeries removed && removed.Chart == this)
                    {
                        removed.Chart = null;
                    }
                }
            }

            foreach (ChartSeries series in Series)
            {
                series.Chart = this;
            }

            foreach (object child in wanted)
            {
                if (logicalChildren.Any(c => ReferenceEquals(c, child)))
                {
                    continue;
                }

                if (child is DependencyObject element && LogicalTreeHelper.GetParent(element) != null)
                {
                    continue;
                }

                logicalChildren.Add(child);
                AddLogicalChild(child);
            }
        }

        /// <summary>
        /// The axis range: the category slots for a category axis, otherwise the smallest and largest value the
        /// series hold along that axis (0 to 1 when there is none). Kept until the series or their data change. A
        /// numerical axis' Minimum and Maximum, where set, take the place of the computed ends.
        /// </summary>
        private void GetRange(ChartAxis axis, out double minimum, out double maximum, out bool vertical)
        {
            vertical = ReferenceEquals(axis, SecondaryAxis);
            if (!ranges.TryGetValue(axis, out AxisRange range))
            {
                range = ComputeRange(axis, vertical);
                ranges[axis] = range;
            }

            minimum = (axis as NumericalAxis)?.Minimum ?? range.Minimum;
            maximum = (axis as NumericalAxis)?.Maximum ?? range.Maximum;
        }

        private AxisRange ComputeRange(ChartAxis axis, bool vertical)
        {
            List<ChartSeries> cartesian = Series.Where(s => !(s is PieSeries)).ToList();

            if (axis is CategoryAxis)
            {
                int count = cartesian.Select(s => s.GetItems().Count).DefaultIfEmpty(0).Max();
                return new AxisRange(-0.5, Math.Max(count, 1) - 0.5);
            }

            double minimum = double.PositiveInfinity;
            double maximum = double.NegativeInfinity;
            foreach (ChartSeries series in cartesian)
            {
                string path = vertical ? series.YBindingPath : series.XBindingPath;
                if (string.IsNullOrEmpty(path))
                {
                    continue;
                }

                foreach (object item in series.GetItems())
                {
                    double value = ChartSeries.ReadValue(item, path);
                    if (double.IsNaN(value) || double.IsInfinity(value))
                    {
                        continue;
                    }

                    minimum = Math.Min(minimum, value);
                    maximum = Math.Max(maximum, value);
                }
            }

            if (minimum > maximum)
            {
                return new AxisRange(0, 1);
            }

            if (minimum == maximum)
            {
                return new AxisRange(minimum - 0.5, maximum + 0.5);
            }

            return new AxisRange(minimum, maximum);
        }

        /// <summary>
        /// The topmost draggable shape annotation whose box contains <paramref name="position"/>.
        /// </summary>
        private ShapeAnnotation FindDraggableAnnotation(Point position)
        {
            foreach (ShapeAnnotation annotation in Annotations.OfType<ShapeAnnotation>().Reverse())
            {
                if (!annotation.CanDrag)
                {
                    continue;
                }

                double x1 = ChartSeries.ToDouble(annotation.X1);
                double y1 = ChartSeries.ToDouble(annotation.Y1);
                double x2 = ChartSeries.ToDouble(annotation.X2);
                double y2 = ChartSeries.ToDouble(annotation.Y2);
                if (annotation.CoordinateUnit == CoordinateUnit.Axis)
                {
                    x1 = ValueToPoint(PrimaryAxis, x1);
                    x2 = ValueToPoint(PrimaryAxis, x2);
                    y1 = ValueToPoint(SecondaryAxis, y1);
                    y2 = ValueToPoint(SecondaryAxis, y2);
                }

                if (double.IsNaN(x1) || double.IsNaN(y1) || double.IsNaN(x2) || double.IsNaN(y2))
                {
                    continue;
                }

                var box = new Rect(new Point(x1, y1), new Point(x2, y2));
                box.Inflate(2, 2);
                if (box.Contains(position))
                {
                    return annotation;
                }
            }

            return null;
        }

        /// <summary>
        /// Selects the data point nearest to <paramref name="position"/> on the topmost cartesian series, if one
        /// lies within <see cref="HitDistance"/>; clicking the selected point again clears the selection.
        /// </summary>
        private void SelectPointAt(Point position)
        {
            bool categoryX = PrimaryAxis is CategoryAxis;
            foreach (ChartSeries series in Series.Where(s => !(s is PieSeries)).Reverse())
            {
                List<object> items = series.GetItems();
                int nearest = -1;
                double nearestDistance = HitDistance;
                for (int i = 0; i < items.Count; i++)
                {
                    double xValue = categoryX ? i : ChartSeries.ReadValue(items[i], series.XBindingPath);
                    double yValue = ChartSeries.ReadValue(items[i], series.YBindingPath);
                    double x = ValueToPoint(PrimaryAxis, xValue);
                    double y = ValueToPoint(SecondaryAxis, yValue);
                    double dx = x - position.X;
                    double dy = y - position.Y;
                    double distance = Math.Sqrt(dx * dx + dy * dy);
                    if (distance <= nearestDistance)
                    {
                        nearest = i;
                        nearestDistance = distance;
                    }
                }

                if (nearest >= 0)
                {
                    series.SelectedIndex = series.SelectedIndex == nearest ? -1 : nearest;
                    return;
                }
            }
        }

        private struct AxisRange
        {
            public AxisRange(double minimum, double maximum)
            {
                Minimum = minimum;
                Maximum = maximum;
            }

            public double Minimum { get; }

            public double Maximum { get; }
        }
    }
}
