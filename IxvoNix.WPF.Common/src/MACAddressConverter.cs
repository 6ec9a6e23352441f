/*
 * Converts between a byte array and colon-separated hex MAC text for bindings. Convert renders the
 * first six bytes, and ConvertBack parses text back into a new six-byte array. Neither direction
 * throws; any input it cannot use gives all zeros.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace IxvoNix.WPF.Common
{
    [ValueConversion(typeof(string), typeof(byte[]))]
    public class MACAddressConverter : MarkupExtension,IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string empty = "00:00:00:00:00:00";
            if (value == null)
                return empty;
            var bytes = value as byte[];
            if (bytes != null)
            {
                // Arrays shorter than six bytes show as all zeros, and any bytes after the sixth
                // are ignored.
                if (bytes.Length < 6)
                    return empty;
                // Each byte becomes two uppercase hex digits; for example, {0x0A, 0x1B, 0, 0, 0,
                // 0xFF} shows as "0A:1B:00:00:00:FF".
                return $"{bytes[0].ToString("X2")}:{bytes[1].ToString("X2")}:{bytes[2].ToString("X2")}:{bytes[3].ToString("X2")}:{bytes[4].ToString("X2")}:{bytes[5].ToString("X2")}";
            }
            return empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var text = value as string;
            if (text != null)
            {
                var parts = text.Split(':');
                // Text with fewer than six colon-separated parts gives a zeroed array, and any
                // parts after the sixth are ignored.
                if (parts.Length < 6)
                    return new byte[6];
                var arr = new byte[6];
                for (var idx = 0; idx < 6; idx++)
                {
                    // Parsing stops at the first bad part; TryParse writes 0 there, and later
                    // slots stay 0, so "AA:BB:ZZ:11:22:33" gives AA BB 00 00 00 00.
                    if (!byte.TryParse(parts[idx], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out arr[idx])) 
                        break;
                }
                return arr;
            }
            return new byte[6];
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
