/*
 * Multiplies a numeric binding value by a whole-number factor taken from the converter parameter
 * and divides by it again on the way back; any conversion failure returns
 * DependencyProperty.UnsetValue instead of an exception.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace IxvoNix.WPF.Common.Converters
{
    [ValueConversion(sourceType: typeof(float), targetType: typeof(int))]
    public class ValueMultConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                float parsedValue = System.Convert.ToSingle(value);
                // The parameter goes through Convert.ToInt32 before it is held as float, so a
                // string such as "2.5" fails to parse and yields UnsetValue; value 3 with
                // parameter "4" returns 12f, boxed as float.
                float numberToMult = System.Convert.ToInt32(parameter);

                return parsedValue * numberToMult;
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
                float parsedValue = System.Convert.ToSingle(value);
                float numberToMult = System.Convert.ToInt32(parameter);

                // Multiplies by the reciprocal, so 12 with parameter "4" becomes 3, which
                // ChangeType then converts to the binding's target type.
                return System.Convert.ChangeType(parsedValue * (1 / numberToMult), targetType);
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
