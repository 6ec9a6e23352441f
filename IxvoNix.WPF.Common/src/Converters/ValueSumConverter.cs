/*
 * Adds an integer offset from the converter parameter to a bound integer and subtracts it again in
 * ConvertBack; parsing or conversion failures return DependencyProperty.UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace IxvoNix.WPF.Common.Converters
{
    [ValueConversion(sourceType: typeof(int), targetType: typeof(int))]
    public class ValueSumConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                int parsedValue = System.Convert.ToInt32(value);
                // Only a string parameter is parsed; a null or non-string parameter, such as a
                // boxed int, counts as 0. E.g. value 5 with "3" gives 8, and ConvertBack turns 8
                // back into 5.
                int numberToSum = int.Parse(parameter as string ?? "0");

                // Sum values
                return parsedValue + numberToSum;
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                int parsedValue = System.Convert.ToInt32(value);
                int numberToSum = int.Parse(parameter as string ?? "0");

                // Subtract values
                return parsedValue - numberToSum;
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
