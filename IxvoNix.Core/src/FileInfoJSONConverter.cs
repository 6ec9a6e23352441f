using System;
using System.IO;
using Newtonsoft.Json;

namespace IxvoNix.Core
{
    /// <summary>
    /// Writes a FileInfo as its full path and reads it back from that path, so the settings file
    /// holds plain strings; FileInfo itself cannot be serialized on this runtime.
    /// </summary>
    internal class FileInfoJSONConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(FileInfo));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((FileInfo)value).FullName);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return reader.Value is string path ? new FileInfo(path) : null;
        }
    }
}
