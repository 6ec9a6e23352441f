/*
 * Builds the one-line text header placed before serialized configuration content. It stamps in the
 * entry assembly's version, which is read once when the class is first used.
 */
using System.Reflection;

namespace IxvoNix.Core.DataIO.FileHandlers.Writing
{
    public static class FileHeaderWriter
    {
        static string _ixvonixVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();

        public static string CreateHeaderLine<T>(
            string data,
            string deviceSerialNumber,
            string targetType,
            int id,
            int version = 0,
            string name = "",
            string description = ""
        )
        {
            // Fields are separated by " | ", and the line ends with " |\n".
            return $"{typeof(T).Name} | {_ixvonixVersion} | {Hashing.Get(data)} | {deviceSerialNumber} | {targetType} | {version} | {id} | {name} | {description} |\n";
        }
    }
}
