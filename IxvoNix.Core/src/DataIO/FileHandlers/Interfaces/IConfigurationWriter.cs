/*
 * Writes a configuration object to a file path and returns success, while the Single variants take
 * a module object, each in synchronous and asynchronous form.
 */
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.FileHandlers.Interfaces
{
    /// <summary>
    /// Shares its name with the writer in DataIO.Interfaces, so a file that imports both namespaces
    /// needs a qualified name.
    /// </summary>
    public interface IConfigurationWriter
    {
        Task<bool> WriteAsync(ConfigurationObject device, string targetFilePath);
        bool Write(ConfigurationObject device, string targetFilePath);

        Task<bool> WriteSingleAsync(ConfigurationObject module, string targetFilePath);
        bool WriteSingle(ConfigurationObject module, string targetFilePath);
    }
}
