/*
 * Writes an IPEndPoint as a JSON object with Address and Port keys and rebuilds it from the same
 * shape. The address is written and read through the calling serializer, so any IPAddress
 * converter registered with that serializer decides its form in both directions. A missing Port
 * key makes the int cast throw.
 */
using System;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxvoNix.Core.DataIO.Converters
{
	internal class IPEndPointJSONConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IPEndPoint);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            IPEndPoint endPoint = (IPEndPoint)value;
            JObject ip = new JObject
            {
                { "Address", JToken.FromObject(endPoint.Address, serializer) },
                { "Port", endPoint.Port }
            };

            ip.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jo = JObject.Load(reader);
            IPAddress ipaddress = jo["Address"].ToObject<IPAddress>(serializer);
            int port = (int)jo["Port"];

            return new IPEndPoint(ipaddress, port);
        }
    }
}
