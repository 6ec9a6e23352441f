/*
 * Makes Json.NET write Int32 values as JSON strings and read them back by parsing the token's
 * text.
 */
using System;
using Newtonsoft.Json;

namespace IxvoNix.Core.DataIO.Converters
{
    class Int32JSONConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Int32);
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Expects the token to hold a string; Int32.Parse throws on text that is not a valid
            // integer.
            return Int32.Parse((string)reader.Value);
        }
    }
}
