// Stand-in for Syncfusion's UpDown (Syncfusion.Windows.Shared): a plain WPF numeric box with the members this add-in
// uses. Its template, built in code, is a text box showing Value and two repeat buttons named "upbutton" and
// "downbutton". The buttons carry no stepping of their own: the add-in finds them in the template and moves the
// value along its own steps.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Syncfusion.Windows.Shared
{
    /// <summary>
    /// A box for a number, with up and down buttons beside it.
    /// </summary>
    public class UpDown : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double?), typeof(UpDown),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static UpDown()
        {
            BackgroundProperty.OverrideMetadata(typeof(UpDown), new FrameworkPropertyMetadata(Brushes.White));
            BorderBrushProperty.OverrideMetadata(typeof(UpDown), new FrameworkPropertyMetadata(Brushes.Gray));
            BorderThicknessProperty.OverrideMetadata(typeof(UpDown), new FrameworkPropertyMetadata(new Thickness(1)));
            FocusableProperty.OverrideMetadata(typeof(UpDown), new FrameworkPropertyMetadata(false));
        }

        public UpDown()
        {
            Template = CreateDefaultTemplate();
        }

        /// <summary>
        /// The number shown; binds two-way by default. The text box writes it back when it loses focus.
        /// </summary>
        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Border, then a dock panel: the two buttons stacked on the right, the text box filling the rest.
        /// </summary>
        private static ControlTemplate CreateDefaultTemplate()
        {
            var upButton = new FrameworkElementFactory(typeof(RepeatButton), "upbutton");
            upButton.SetValue(ContentControl.ContentProperty, "\u25B2");
            upButton.SetValue(Control.FontSizeProperty, 7.0);
            upButton.SetValue(Control.PaddingProperty, new Thickness(3, 0, 3, 0));
            upButton.SetValue(UIElement.FocusableProperty, false);

            var downButton = new FrameworkElementFactory(typeof(RepeatButton), "downbutton");
            downButton.SetValue(ContentControl.ContentProperty, "\u25BC");
            downButton.SetValue(Control.FontSizeProperty, 7.0);
            downButton.SetValue(Control.PaddingProperty, new Thickness(3, 0, 3, 0));
            downButton.SetValue(UIElement.FocusableProperty, false);

            var buttons = new FrameworkElementFactory(typeof(StackPanel));
            buttons.SetValue(DockPanel.DockProperty, Dock.Right);
            buttons.SetValue(StackPanel.OrientationProperty, Orientation.Vertical);
            buttons.AppendChild(upButton);
            buttons.AppendChild(downButton);

            // The add-in binds float properties, which reach Value as doubles such as 0.0500000007450581; seven
            // significant digits show them as they were written.
            var text = new FrameworkElementFactory(typeof(TextBox), "textbox");
            text.SetBinding(TextBox.TextProperty, new Binding(nameof(Value))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay,
                StringFormat = "G7"
            });
            text.SetValue(Control.BorderThicknessProperty, new Thickness(0));
            text.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);

            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(buttons);
            panel.AppendChild(text);

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.AppendChild(panel);

            return new ControlTemplate(typeof(UpDown)) { VisualTree = border };
        }
    }
}
