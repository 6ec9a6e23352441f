/*
 * Turns a Type value into the collection that EnumHelper.GetAllValuesAndDescriptions builds for
 * it, so enum choices can be bound in XAML. Because of the markup-extension base the converter can
 * be written inline, where ProvideValue hands back the instance itself.
 */
using Common.Library;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace IxvoNix.WPF.Common.Converters
{
    [ValueConversion(sourceType: typeof(Type), targetType: typeof(IEnumerable<ValueDescription>))]
    public class EnumTypeToCollectionConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Type val = value as Type;
            // A null value or any object that is not a Type fails this check and raises
            // ArgumentException, so val is never null below.
            if (!(value is Type))
            {
                throw new ArgumentException("Specified value is not type!");
            }

            if (!val.IsEnum)
            {
                throw new ArgumentException("Specified type is not enum!");
            }

            return EnumHelper.GetAllValuesAndDescriptions(val);
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("Converter works only one way");
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
