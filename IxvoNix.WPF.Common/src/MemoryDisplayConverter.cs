/*
 * Renders a memory block as one line of either text or hex bytes, depending on the DisplayType
 * dependency property. The converter is also a XAML behavior, so it can hold that property. Only
 * bytes 1 to 15 are shown; byte 0 is skipped. The input must therefore be a byte array of at least
 * 16 bytes. Writing back is not supported.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace IxvoNix.WPF.Common
{
    public class MemoryDisplayConverter : Behavior<UIElement>, IValueConverter
    {
        /// <summary>
        /// True shows the bytes decoded as text; false, the default, shows them as hex pairs.
        /// </summary>
        public bool DisplayType
        {
            get { return (bool)GetValue(DisplayTypeProperty); }
            set { SetValue(DisplayTypeProperty, value); }
        }

        public static readonly DependencyProperty DisplayTypeProperty =
    DependencyProperty.RegisterAttached("DisplayType", typeof(bool), typeof(MemoryDisplayConverter), new UIPropertyMetadata(false));

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            
            var v = value as byte[];
            string res = string.Empty;
            

            if (DisplayType)
            {
                // Decodes the 15 bytes after the first byte as UTF-8; invalid sequences become
                // replacement characters, which are then shown as '#'.
                string a = Encoding.UTF8.GetString(v, 1, 15);
                for (int i = 0; i < a.Length; i++)
                {
                    char c = a[i];
                    // Letters, digits, whitespace and punctuation are kept, but symbols such as
                    // '+' or '$' are not punctuation to Char and so become '#'.
                    if (Char.IsLetterOrDigit(c) || Char.IsWhiteSpace(c) || Char.IsPunctuation(c) || c == ' ')
                    {
                        switch (c)
                        {
                            case '\n':
                            case '\r':
                                // Line breaks become '#' so the output stays on one line.
                                res += "#";
                                continue;
                            default:
                                res += c.ToString();
                                continue;
                        }
                    }
                    else
                    {
                        res += "#";
                    }
                }

               
            }
            else
            {
                // Hex mode turns "41-42-0A" into "41 42 0A", one pair for each of the 15 bytes.
                res = BitConverter.ToString(v, 1, 15).Replace('-', ' ');
            }
            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
