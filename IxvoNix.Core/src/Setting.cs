/*
 * One typed application setting with a value, a description and optional allowed values. After
 * deserialization, a hook converts stored numbers in AllowedValues and Value back to the setting's
 * enum type. When no allowed values were stored, it fills them with every enum member. For Int16
 * settings it re-parses the value as an int.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core
{
    public class Setting
    {
        public Type Type { get; set; }
        public object Value { get; set; }
        public string Description { get; set; }
        public List<object> AllowedValues { get; set; } 

        public Setting()
        { }

        public Setting(Type type)
        {
            Type = type;
        }

        [System.Runtime.Serialization.OnDeserialized]
        private void GenerateAllowedValues(System.Runtime.Serialization.StreamingContext context)
        {
            // Type must be set by this point; comparing BaseType with Enum matches enum types
            // only.
            if(Type.BaseType == typeof(Enum))
            {
                if(AllowedValues != null)
                {
                    for(int i = 0; i < AllowedValues.Count; i++)
                    {
                        AllowedValues[i] = Enum.ToObject(Type, AllowedValues[i]);
                    }
                }
                else
                {
                    AllowedValues = Enum.GetValues(Type).Cast<object>().ToList();
                }
                Value = Enum.ToObject(Type, Value);
                return;
            }

            if(Type == typeof(Int16))
            {
                // The stored value becomes an Int32 while Type still says Int16.
                this.Value = int.Parse(this.Value.ToString());
            }
        }
    }
}
