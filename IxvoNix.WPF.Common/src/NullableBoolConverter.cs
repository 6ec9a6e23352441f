/*
 * Bridges nullable bool bindings, such as a check box's IsChecked, so that the source always
 * receives a plain true or false.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace IxvoNix.WPF.Common
{
    public class NullableBoolConverter : MarkupExtension, IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A bool passes through unchanged; any other value, including null, becomes null.
            var val = value as bool?;

            return val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool? isChecked = value as bool?;
            // Both null (indeterminate) and false are written back as false.
            return isChecked == true;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
