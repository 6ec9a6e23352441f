/*
 * Pairs an enum value with the text EnumHelper.Description returns for it. The parameterless
 * constructor leaves both properties null.
 */
using System;

namespace Common.Library
{
    public class ValueDescription
    {
        public string Description { get; set; }
        public Enum Value { get; set; }

        public ValueDescription(Enum value)
        {
            Value = value;
            Description = EnumHelper.Description(value);
        }

        public ValueDescription()
        {
        }
    }
}
