/*
 * Converts a float binding source to a rounded int and converts an int back to float; it can be
 * written inline in XAML because ProvideValue returns the converter itself.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace IxvoNix.WPF.Common.Converters
{
    [ValueConversion(sourceType: typeof(float), targetType: typeof(int))]
    public class FloatToIntegerConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is float @float)
            {
                // NaN has no integer form, so it becomes 0 here instead of reaching
                // Convert.ToInt32, which would throw for it.
                if (float.IsNaN(@float))
                {
                    return 0;
                }

                // Math.Round with zero digits rounds halves to even, e.g. 2.5f gives 2 and 3.5f
                // gives 4; infinities still reach Convert.ToInt32 and throw.
                return System.Convert.ToInt32(Math.Round(@float, 0));
            }

            throw new NotSupportedException("Input value not supported in this converter");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int @int)
            {
                return System.Convert.ToSingle(@int);
            }

            throw new NotSupportedException("Input value not supported in this converter");
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
