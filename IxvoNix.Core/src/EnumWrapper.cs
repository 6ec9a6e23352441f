/*
 * Holds a runtime enum type, a chosen value and the values that may be chosen, and each of the
 * three raises change notification through SetProperty. The constructors fill AllowedValues from
 * the type's defined values, either all of them or a chosen subset.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core
{
    public class EnumWrapper: ObservableModel
    {
        private Type type;

        private object _value;

        private List<object> allowedValues;

        public Type Type { get => type; set => SetProperty(ref type, value); }
        public object Value { get => _value; set => SetProperty(ref _value, value); }
        public List<object> AllowedValues { get => allowedValues; set => SetProperty(ref allowedValues, value); }

        public EnumWrapper(Type t)
        {
            this.Type = t;
            // BaseType is System.Enum only for enum types, so for any other type AllowedValues
            // stays null.
            if (this.Type.BaseType == typeof(System.Enum))
            {
                AllowedValues = Enum.GetValues(Type).Cast<object>().ToList();
            }
        }

        public EnumWrapper(Type t, params Enum[] enumValues)
        {
            Type = t;
            if (Type.BaseType == typeof(Enum))
            {
                AllowedValues = new List<object>();
                // The loop follows the enum's own value order, so AllowedValues keeps that order
                // rather than the order of the arguments.
                foreach (Enum e in Enum.GetValues(Type))
                {
                    if (enumValues.Contains(e))
                    {
                        AllowedValues.Add(e);
                    }
                }
            }
            // Takes the first allowed value, or null when no argument matched.
            this.Value = AllowedValues.FirstOrDefault();
        }

        [JsonConstructor]
        private EnumWrapper()
        {
            // The null-conditional makes the check false instead of throwing when Type is unset.
            if (Type?.BaseType == typeof(System.Enum))
            {
                AllowedValues = Enum.GetValues(Type).Cast<object>().ToList();
            }
        }
    }
}
