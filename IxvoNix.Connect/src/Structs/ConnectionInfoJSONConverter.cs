using System;
using IxvoNix.Connect.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxvoNix.Connect.Structs
{
    /// <summary>
    /// Reads a ConnectionInfo back as the concrete type its medium names: Ethernet settings for
    /// the network medium, serial settings for the others. Writing is left to the default.
    /// </summary>
    public class ConnectionInfoJSONConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return typeof(ConnectionInfo).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var json = JObject.Load(reader);
            var medium = json[nameof(ConnectionInfo.Medium)]?.ToObject<MEDIUM_TYPE>(serializer);
            ConnectionInfo info = medium == MEDIUM_TYPE.ETHERNET ? new EthernetConnectionInfo() : new SerialConnectionInfo();
            serializer.Populate(json.CreateReader(), info);
            return info;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
