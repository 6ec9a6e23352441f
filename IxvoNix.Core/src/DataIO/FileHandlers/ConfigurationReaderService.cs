/*
 * Chooses the configuration reader for an object by the short name of its runtime type. Names
 * listed in the table get a Modbus reader, and any other name gets the general-use reader. Readers
 * are created once in static fields, so every call for the same name returns the same instance. A
 * null object or an empty name throws ArgumentException.
 */
using System.Collections.Generic;

namespace IxvoNix.Core.DataIO.FileHandlers
{
    public static class ConfigurationReaderService
    {
        public static IConfigurationReader Get(ConfigurationObject client) 
        {
            if (client == null) throw new System.ArgumentException("Client configuration object cannot be null.");

            // Only the type name without its namespace is used, so classes of the same name in
            // different namespaces get the same reader.
            return Get(client.GetType().Name);
        }

        public static IConfigurationReader Get(string clientName)
        {
            if(string.IsNullOrEmpty(clientName)) throw new System.ArgumentException("Client name cannot be null.");

            if (_readers.TryGetValue(clientName, out IConfigurationReader reader)) return reader;
            // An unlisted name is not an error and falls back to the shared general-use reader.
            return _default;
        }

        /// <summary>
        /// Keys must match the type name exactly, since the default comparer is case-sensitive, and
        /// each entry holds its own reader instance.
        /// </summary>
        private static readonly Dictionary<string, IConfigurationReader> _readers = new()
        {
            ["CZAZNT_MLG"] = new Reading.Specific.ModbusDeviceConfigurationReader(),
            ["CZAZNT_MAN_Model"] = new Reading.Specific.ModbusDeviceConfigurationReader(),
            ["CZAZNT_MWE_Model"] = new Reading.Specific.ModbusDeviceConfigurationReader(),
            ["CZAZNT_MVA_Model"] = new Reading.Specific.ModbusDeviceConfigurationReader(),
            ["CZAZNT_SOLVATIX_Model"] = new Reading.Specific.ModbusDeviceConfigurationReader(),
            ["CZAZNT_MKM_Model"] = new Reading.Specific.ModbusDeviceConfigurationReader(),
            ["CZAZNT_MAC_6_Model"] = new Reading.Specific.ModbusDeviceConfigurationReader(),
            ["CZAZNT_MAC_7_Model"] = new Reading.Specific.ModbusDeviceConfigurationReader(),
        };

        private static readonly IConfigurationReader _default = new Reading.Specific.GeneralUseConfigurationReader();
    }
}
