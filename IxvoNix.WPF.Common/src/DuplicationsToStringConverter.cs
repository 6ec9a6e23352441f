using IxvoNix.Core.ConcreteModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace IxvoNix.WPF.Common
{
    /// <summary>
    /// Turns a track's logic-point duplications into the list of their numbers, e.g. "1, 5, 12",
    /// for the text beside the track's logic-point button. Null or an empty collection gives an
    /// empty string.
    /// </summary>
    [ValueConversion(sourceType: typeof(IEnumerable<LogicalPointDuplication>), targetType: typeof(string))]
    public class DuplicationsToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IEnumerable<LogicalPointDuplication> duplications))
            {
                return string.Empty;
            }

            return string.Join(", ", duplications.Select(x => x.Number.ToString(culture)));
        }

        /// <summary>
        /// Works one way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
