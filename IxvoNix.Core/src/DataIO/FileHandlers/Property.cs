/*
 * Holds a value together with its runtime type and the runtime type of the configuration object it
 * belongs to.
 */
using Newtonsoft.Json;
using System;

namespace IxvoNix.Core.DataIO.FileHandlers
{
    [Serializable]
    public class Property
    {
        public Type DataType;
        public Type ObjectType;
        public object Value;
        /// <summary>
        /// _value must not be null, since its type is read at once.
        /// </summary>
        public Property(ConfigurationObject obj, object _value) 
        {  
            this.DataType = _value.GetType();
            this.ObjectType = obj.GetType();
            this.Value = _value;
        }
        /// <summary>
        /// Used by the JSON reader, which fills the fields afterwards.
        /// </summary>
        [JsonConstructor]
        public Property() { }
    }
}
