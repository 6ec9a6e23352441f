/*
 * Writes short values as JSON strings and parses them back, so only string tokens can be read. For
 * example, -32768 is written as "-32768", and text outside the short range makes short.Parse throw
 * OverflowException.
 */
using System;
using Newtonsoft.Json;

namespace IxvoNix.Core.DataIO.Converters
{
    internal class ShortJSONConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(short));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return short.Parse((string)reader.Value);
        }
    }
}
