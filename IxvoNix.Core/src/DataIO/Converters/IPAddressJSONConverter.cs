/*
 * Serializes IPAddress as its text form and parses it back with IPAddress.Parse. Reading expects a
 * string token; a JSON null reaches Parse as null and throws.
 */
using System;
using System.Net;
using Newtonsoft.Json;

namespace IxvoNix.Core.DataIO.Converters
{
    internal class IPAddressJSONConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(IPAddress));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return IPAddress.Parse((string)reader.Value);
        }
    }
}
