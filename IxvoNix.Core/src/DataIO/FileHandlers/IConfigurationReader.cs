/*
 * Reads a configuration from a file, either into a new object or into an existing one with a
 * success flag, each in synchronous and asynchronous form.
 */
using System.IO;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.FileHandlers
{
    public interface IConfigurationReader
    {
        Task<ConfigurationObject> ReadAsync(FileInfo sourceFile);
        ConfigurationObject Read(FileInfo sourceFile);

        Task<bool> ReadIntoAsync(FileInfo sourceFile, ConfigurationObject confObj);
        bool ReadInto(FileInfo sourceFile, ConfigurationObject confObj);
    }
}
