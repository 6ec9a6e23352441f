using System;
using System.Collections.Generic;

using IxvoNix.Core.DataIO.FileHandlers.Interfaces;
using IxvoNix.Core.DataIO.FileHandlers.Writing.Specific;

namespace IxvoNix.Core.DataIO.FileHandlers.Writing
{
    /// <summary>
    /// Provides a convenient way to obtain configuration writers dedicated for each client.
    /// </summary>
    public class ConfigurationWriterService
    {
        /// <summary>
        /// Lookup is by exact, case-sensitive type name. Every entry is a separate writer instance,
        /// and each is shared by all callers for the life of the process.
        /// </summary>
        private static readonly Dictionary<string, IConfigurationWriter> _writers = new Dictionary<string, IConfigurationWriter>
        {
            { "CZAZNT_MLG", new ModbusDeviceConfigurationWriter() },
            { "CZAZNT_MAN_Model", new ModbusDeviceConfigurationWriter() },
            { "CZAZNT_MWE_Model", new ModbusDeviceConfigurationWriter() },
            { "CZAZNT_MVA_Model", new ModbusDeviceConfigurationWriter() },
            { "CZAZNT_SOLVATIX_Model", new ModbusDeviceConfigurationWriter() },
            { "CZAZNT_MKM_Model", new ModbusDeviceConfigurationWriter() },
            { "CZAZNT_MAC_6_Model", new ModbusDeviceConfigurationWriter() },
            { "CZAZNT_MAC_7_Model", new ModbusDeviceConfigurationWriter() }
        };

        /// <summary>
        /// Returned for any type name not listed above, so an unlisted client still gets a writer
        /// rather than an error.
        /// </summary>
        private static readonly IConfigurationWriter _default = new GeneralUseConfigurationWriter();

        /// <summary>
        /// Gets client specific configuration handler or default for unknown client.
        /// </summary>
        /// <param name="client">Client specification</param>
        /// <returns>Client specific or default configuration writer</returns>
        public static IConfigurationWriter Get(ConfigurationObject client)
        {
            // Null is rejected here because the next line reads client.Type.Name, which would
            // otherwise fail with a null reference.
            if (client == null)
                throw new ArgumentException("Client configuration object cannot be null.");

            return Get(client.Type.Name);
        }

        /// <summary>
        /// Gets client specific configuration handler or default for unknown client.
        /// </summary>
        /// <param name="clientName">Client name</param>
        /// <returns>Client specific or default configuration writer</returns>
        public static IConfigurationWriter Get(string clientName)
        {
            if (string.IsNullOrEmpty(clientName)) throw new ArgumentException("Client name cannot be null.");

            // An unknown name never throws; it falls back to the general-use writer.
            return _writers.TryGetValue(clientName, out IConfigurationWriter hm) ? hm : _default;
        }
    }
}
