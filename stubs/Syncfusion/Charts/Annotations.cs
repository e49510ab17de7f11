// Stand-in for Syncfusion's WPF chart annotations (rectangle and line annotations, their collection and drag
// event data): plain WPF classes with the members this add-in uses. They hold position and look; SfChart moves a
// draggable one under the mouse and calls its OnDragDelta. They draw nothing.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace Syncfusion.UI.Xaml.Charts
{
    /// <summary>
    /// How an annotation's X1, Y1, X2 and Y2 are read: as pixels in the chart, or as values on its axes.
    /// </summary>
    public enum CoordinateUnit
    {
        Pixel,
        Axis
    }

    /// <summary>
    /// The common base of annotations: a text (shown through <see cref="ContentTemplate"/>) placed at X1, Y1.
    /// The positions are objects, as the axes may hold other values than numbers; this add-in stores doubles.
    /// </summary>
    public abstract class Annotation : FrameworkElement
    {
        public static readonly DependencyProperty X1Property = DependencyProperty.Register(
            nameof(X1), typeof(object), typeof(Annotation), new PropertyMetadata(null));

        public static readonly DependencyProperty Y1Property = DependencyProperty.Register(
            nameof(Y1), typeof(object), typeof(Annotation), new PropertyMetadata(null));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(object), typeof(Annotation), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register(
            nameof(ContentTemplate), typeof(DataTemplate), typeof(Annotation), new PropertyMetadata(null));

        public static readonly DependencyProperty CoordinateUnitProperty = DependencyProperty.Register(
            nameof(CoordinateUnit), typeof(CoordinateUnit), typeof(Annotation),
            new PropertyMetadata(CoordinateUnit.Axis));

        public static readonly DependencyProperty HorizontalTextAlignmentProperty = DependencyProperty.Register(
            nameof(HorizontalTextAlignment), typeof(HorizontalAlignment), typeof(Annotation),
            new PropertyMetadata(HorizontalAlignment.Center));

        public static readonly DependencyProperty VerticalTextAlignmentProperty = DependencyProperty.Register(
            nameof(VerticalTextAlignment), typeof(VerticalAlignment), typeof(Annotation),
            new PropertyMetadata(VerticalAlignment.Center));

        public object X1
        {
            get { return GetValue(X1Property); }
            set { SetValue(X1Property, value); }
        }

        public object Y1
        {
            get { return GetValue(Y1Property); }
            set { SetValue(Y1Property, value); }
        }

        /// <summary>
        /// The annotation's text; empty by default.
        /// </summary>
        public object Text
        {
            get { return GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// The template the text is shown with; its data context is <see cref="Text"/>.
        /// </summary>
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        /// <summary>
        /// Axis by default.
        /// </summary>
        public CoordinateUnit CoordinateUnit
        {
            get { return (CoordinateUnit)GetValue(CoordinateUnitProperty); }
            set { SetValue(CoordinateUnitProperty, value); }
        }

        public HorizontalAlignment HorizontalTextAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        public VerticalAlignment VerticalTextAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalTextAlignmentProperty); }
            set { SetValue(VerticalTextAlignmentProperty, value); }
        }
    }

    /// <summary>
    /// An annotation spanning X1, Y1 to X2, Y2, with an outline and a fill, that the user may drag.
    /// </summary>
    public abstract class ShapeAnnotation : Annotation
    {
        public static readonly DependencyProperty X2Property = DependencyProperty.Register(
            nameof(X2), typeof(object), typeof(ShapeAnnotation), new PropertyMetadata(null));

        public static readonly DependencyProperty Y2Property = DependencyProperty.Register(
            nameof(Y2), typeof(object), typeof(ShapeAnnotation), new PropertyMetadata(null));

        public static readonly DependencyProperty CanDragProperty = DependencyProperty.Register(
            nameof(CanDrag), typeof(bool), typeof(ShapeAnnotation), new PropertyMetadata(false));

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            nameof(Stroke), typeof(Brush), typeof(ShapeAnnotation), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            nameof(Fill), typeof(Brush), typeof(ShapeAnnotation), new PropertyMetadata(null));

        public object X2
        {
            get { return GetValue(X2Property); }
            set { SetValue(X2Property, value); }
        }

        public object Y2
        {
            get { return GetValue(Y2Property); }
            set { SetValue(Y2Property, value); }
        }

        /// <summary>
        /// Whether the user may drag the annotation; false by default.
        /// </summary>
        public bool CanDrag
        {
            get { return (bool)GetValue(CanDragProperty); }
            set { SetValue(CanDragProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Called at each step of a drag, after X1, Y1, X2 and Y2 have been moved to the new place. Subclasses
        /// override it to follow the annotation; the base does nothing.
        /// </summary>
        protected virtual void OnDragDelta(AnnotationDragDeltaEventArgs args)
        {
        }

        internal void RaiseDragDelta(AnnotationDragDeltaEventArgs args)
        {
            OnDragDelta(args);
        }
    }

    /// <summary>
    /// A box from X1, Y1 to X2, Y2 holding the text.
    /// </summary>
    public class RectangleAnnotation : ShapeAnnotation
    {
    }

    /// <summary>
    /// A straight line from X1, Y1 to X2, Y2.
    /// </summary>
    public class LineAnnotation : ShapeAnnotation
    {
    }

    /// <summary>
    /// The chart's annotations, in drawing order.
    /// </summary>
    public class AnnotationCollection : ObservableCollection<Annotation>
    {
    }

    /// <summary>
    /// Data of a drag step of an annotation.
    /// </summary>
    public class AnnotationDragDeltaEventArgs : EventArgs
    {
    }
}
