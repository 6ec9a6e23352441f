  using System;
  using System.Linq;

  namespace IxvoNix.Core
  {
    /// <summary>Represents an extension that provides enumeration values.</summary>
    public class EnumerationExtension : System.Windows.Markup.MarkupExtension // FOR WPF
    {
      /// <summary>Backing field for the EnumType property.</summary>
      private Type _enumType;

      /// <summary>Constructor for the EnumerationExtension class.</summary>
      /// <param name="enumType">The type of the enumeration.</param>
      /// <exception cref="System.ArgumentNullException">Thrown when the argument provided is null.</exception>
      public EnumerationExtension(Type enumType)
      {
        // This rejects null up front, so the property setter never has to handle it.
        if (enumType == null)
          throw new ArgumentNullException("enumType");

        // Assigning through the property applies the enum check at construction. A non-enum type
        // throws here.
        EnumType = enumType;
      }

      /// <summary>Gets the type of the enumeration.</summary>
      /// <returns>The type of the enumeration.</returns>
      public Type EnumType
      {
        get => _enumType;
        // The setter is private, so the type can only be set once, by the constructor.
        private set
        {
          // The first assignment compares against the null backing field. Because the constructor
          // rejects null, this early return never skips the enum check there.
          if (_enumType == value)
            return;

          // A nullable enum such as Foo? is unwrapped to Foo for the check, and the unwrapped
          // type is the one stored.
          var enumType = Nullable.GetUnderlyingType(value) ?? value;

          // Only enum types, or nullable enums, pass this check.
          if (!enumType.IsEnum)
            throw new ArgumentException("Type must be an Enum.");

          // The type is stored unwrapped. ProvideValue and GetDescription both
          // use this stored value.
          _enumType = enumType;
        }
      }

      /// <summary>Represents a member of an enumeration.</summary>
      public class EnumerationMember
      {
        /// <summary>Gets or sets the description of the enumeration member.</summary>
        public string Description { get; set; }

        /// <summary>Gets or sets the value of the enumeration member.</summary>
        public object Value { get; set; }
      }

      /// <summary>Provides the value of an enumeration.</summary>
      /// <param name="serviceProvider">The service provider from which the value of an enumeration will be obtained.</param>
      /// <returns>The value of an enumeration.</returns>
      public override object ProvideValue(IServiceProvider serviceProvider)
      {
        // Produces one entry per value returned by Enum.GetValues, in that order, pairing the
        // value itself with a display text. Bindings can then show the description and take the
        // value. Aliased members that share a numeric value each produce an entry.
        return Enum.GetValues(EnumType)
            .Cast<object>()
            .Select(enumValue => new EnumerationMember
            {
              Value = enumValue,
              Description = GetDescription(enumValue)
            })
            .ToArray();
      }

      /// <summary>Gets the description of an enumeration value.</summary>
      /// <param name="enumValue">The value of the enumeration.</param>
      /// <returns>The description of the enumeration value.</returns>
      private string GetDescription(object enumValue)
      {
        // The field is located by the value's name. With the false argument, DescriptionAttribute
        // is read only from the field itself, not from inherited members.
        var descriptionAttribute = EnumType
            .GetField(enumValue.ToString())
            .GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false)
            .FirstOrDefault() as System.ComponentModel.DescriptionAttribute;

        // A member with no DescriptionAttribute falls back to its name, so every entry still has
        // display text.
        return descriptionAttribute == null ? enumValue.ToString() : descriptionAttribute.Description;
      }
    }
  }
