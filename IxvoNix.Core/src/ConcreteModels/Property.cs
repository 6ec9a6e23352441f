/*
 * Immutable pairing of a reflected property with a value. Json.NET skips PropertyInfo, so JSON
 * output carries only Value.
 */
using Newtonsoft.Json;
using System;
using System.Reflection;

namespace IxvoNix.Core.ConcreteModels
{
    [Serializable]
    public class Property
    {
        [JsonIgnore]
        public PropertyInfo PropertyInfo { get; }

        public object Value { get; }

        public Property(PropertyInfo _propertyInfo, object _value)
        {
            this.PropertyInfo = _propertyInfo;
            this.Value = _value;

        }
    }
}
