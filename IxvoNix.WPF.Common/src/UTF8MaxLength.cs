/*
 * Limits the UTF-8 byte length of a TextBox through an attached Value property. Setting the
 * property hooks the box's focus events. While the box has focus, typed text is blocked once the
 * text already fills the byte limit, unless a selection is about to be replaced. When the box
 * loses focus, trailing characters are dropped until the text fits.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxvoNix.WPF.Common
{
    public static class UTF8MaxLength
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached(
            "Value", typeof(int), typeof(UTF8MaxLength), new UIPropertyMetadata(ValuePropertyChanged));

        public static int GetValue(DependencyObject obj)
        {
            return (int)obj.GetValue(ValueProperty);
        }

        public static void SetValue(DependencyObject obj, int value)
        {
            obj.SetValue(ValueProperty, value);
        }

        private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not null && d is TextBox target)
            {
                target.GotFocus += new RoutedEventHandler(GotFocusHandler);
                target.LostFocus += new RoutedEventHandler(LostFocusHandler);
            }
        }

        private static void GotFocusHandler(object d, RoutedEventArgs e)
        {
            if (d is not null && d is TextBox target)
            {
                target.PreviewTextInput += new TextCompositionEventHandler(PreviewTextInputHandler);
            }
        }

        private static void LostFocusHandler(object d, RoutedEventArgs e)
        {
            if (d is not null && d is TextBox target)
            {
                target.PreviewTextInput -= new TextCompositionEventHandler(PreviewTextInputHandler);

                // Input is checked before the new characters are added, so a multi-byte character
                // can overshoot; e.g. with limit 5, "abcd" accepts "é" for 6 bytes, and this loop,
                // testing length >= 6, removes it to leave 4 bytes.
                while (CheckIfExceedsMax(target, GetValue(target) + 1))
                {
                    target.Text = target.Text.Remove(target.Text.Length - 1);
                }
            }
        }

        private static void PreviewTextInputHandler(object sender, TextCompositionEventArgs e)
        {
            if (sender is TextBox target)
            {
                // Blocks the input only when the byte count is already at or over the limit and no
                // text is selected; with a selection the typed text replaces it, so it passes.
                e.Handled = CheckIfExceedsMax(target, GetValue(target)) && !CheckIfSelectedSwap(target);
            }
        }

        private static bool CheckIfExceedsMax(TextBox box, int maxValue)
        {
            var max = maxValue;

            return Encoding.UTF8.GetBytes(box.Text).Length >= max;
        }

        private static bool CheckIfSelectedSwap(TextBox box)
        {
            return !(box.SelectionLength == 0);
        }
    }
}
