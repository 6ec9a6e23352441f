/*
 * One-way WPF binding converter that shows a zero-based byte position as a one-based number.
 */
using System;
using System.Windows.Data;

namespace IxvoNix.WPF.Views
{
	public class BitPosConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The value must be a boxed byte or the unboxing throws; 0 shows as 1, and 255 gives
			// the int 256.
			return (byte)value + 1;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException("Cannot convert back");
		}
	}
}
