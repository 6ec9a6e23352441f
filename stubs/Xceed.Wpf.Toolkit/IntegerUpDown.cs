// Stand-in for Extended.Wpf.Toolkit (not served here): IntegerUpDown, a number box with up/down buttons.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A TextBox for a whole number with up/down buttons (and the Up/Down keys). Typed text becomes
    /// Value on Enter or when the box loses focus; an empty box is a null Value. Value is kept
    /// between Minimum and Maximum.
    /// </summary>
    public class IntegerUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(int?), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((IntegerUpDown)d).ShowValue(), CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(int), typeof(IntegerUpDown), new PropertyMetadata(int.MinValue, OnLimitChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(int), typeof(IntegerUpDown), new PropertyMetadata(int.MaxValue, OnLimitChanged));

        private readonly TextBox _textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        public IntegerUpDown()
        {
            _textBox.LostKeyboardFocus += (sender, e) => CommitText();

            var up = new RepeatButton { Content = "▲", FontSize = 7, Padding = new Thickness(3, 0, 3, 0), Focusable = false };
            var down = new RepeatButton { Content = "▼", FontSize = 7, Padding = new Thickness(3, 0, 3, 0), Focusable = false };
            up.Click += (sender, e) => Step(1);
            down.Click += (sender, e) => Step(-1);

            var buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel.SetDock(buttons, Dock.Right);

            var panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(_textBox);
            Content = panel;
        }

        public int? Value
        {
            get => (int?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public int Minimum
        {
            get => (int)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public int Maximum
        {
            get => (int)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        /// <summary>
        /// Runs before the caller's own PreviewKeyDown handlers, so they read the committed Value.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    CommitText();
                    break;
                case Key.Up:
                    Step(1);
                    e.Handled = true;
                    break;
                case Key.Down:
                    Step(-1);
                    e.Handled = true;
                    break;
            }

            base.OnPreviewKeyDown(e);
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var box = (IntegerUpDown)d;
            return value is int number ? Math.Clamp(number, box.Minimum, Math.Max(box.Minimum, box.Maximum)) : value;
        }

        private static void OnLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => d.CoerceValue(ValueProperty);

        private void Step(int delta)
        {
            CommitText();
            Value = (int)Math.Clamp((long)(Value ?? 0) + delta, Minimum, Math.Max(Minimum, Maximum));
        }

        private void CommitText()
        {
            string text = _textBox.Text.Trim();
            if (text.Length == 0)
            {
                Value = null;
            }
            else if (int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out int number))
            {
                Value = number;
            }

            // Shows the coerced value, or puts the old one back over text that is not a number.
            ShowValue();
        }

        private void ShowValue() => _textBox.Text = Value?.ToString(CultureInfo.CurrentCulture) ?? string.Empty;
    }
}
