using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Common.Library
{
    /// <summary>
    /// Display texts of enum values, taken from their [Description] attribute.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// The [Description] text of the value, or its name when it has none. A value that is no
        /// named member (such as a combination of flags) gives its ToString() text.
        /// </summary>
        public static string Description(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();

            return attribute?.Description ?? value.ToString();
        }

        public static string GetEnumDescription(this Enum value)
        {
            return Description(value);
        }

        public static ValueDescription GetValueDescription(Enum value)
        {
            return new ValueDescription(value);
        }

        /// <summary>
        /// One entry per member of the enum type, ordered by value as Enum.GetValues gives them.
        /// </summary>
        public static IEnumerable<ValueDescription> GetAllValuesAndDescriptions(this Type enumType)
        {
            return Enum.GetValues(enumType).Cast<Enum>().Select(x => new ValueDescription(x)).ToList();
        }
    }
}
