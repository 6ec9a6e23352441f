/*
 * Scales a ushort source down by the converter parameter for display as a double and scales it
 * back up in ConvertBack; e.g. 1500 with parameter "100" shows 15.0, and 15.0 converts back to
 * 1500.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace IxvoNix.WPF.Common
{
    [ValueConversion(sourceType: typeof(ushort), targetType: typeof(double))]
    public class UInt16ToDoubleConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var denominator = 1.0 / System.Convert.ToDouble(parameter);

            return System.Convert.ToDouble(value) * denominator;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var denominator = System.Convert.ToDouble(parameter);

            // The ushort cast drops any fractional part, so 15.237 with parameter 100 returns
            // 1523.
            return (ushort)(System.Convert.ToDouble(value) * denominator);
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
