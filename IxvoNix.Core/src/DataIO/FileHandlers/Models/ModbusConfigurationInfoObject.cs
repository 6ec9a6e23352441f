/*
 * Captures a Modbus module's type, parent type, metadata and a few settings as strings, in a shape
 * that Newtonsoft.Json can serialize. Create is the only public way to build one, while the
 * private JsonConstructor and the JsonProperty marks let Json.NET rebuild it through the private
 * setters.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace IxvoNix.Core.DataIO.FileHandlers.Models
{
    public class ModbusConfigurationInfoObject
    {
        [JsonProperty]
        public Type Type { get; private set; }

        [JsonProperty]
        public Type ParentType { get; private set; }

        [JsonProperty]
        public string Metadata { get; private set; }

        [JsonProperty]
        public IDictionary<string, byte[]> Data { get; private set; }

        [JsonProperty]
        public IReadOnlyDictionary<string, string> Miscellaneous { get; private set; }

        /// <summary>
        /// ProgramVersion is stored as year-month-day text with this format, so readers must parse
        /// it with the same pattern.
        /// </summary>
        public const string ProgramVersionFormat = "yyyy-MM-dd";

        [JsonConstructor]
        private ModbusConfigurationInfoObject() { }

        public static ModbusConfigurationInfoObject Create(ConfigurationObject confObj)
        {
            if (confObj == null)
            {
                // A null object and a non-Modbus object both throw ArgumentException.
                throw new ArgumentException("Cannot create configuration info from null object.");
            }

            if (!confObj.IsModbusDevice)
            {
                throw new ArgumentException("Cannot create modbus configuration info from non modbus module.");
            }

            // Address, CaseNumber and IsDouble are stored through ToString, so IsDouble reads
            // "True" or "False". Data starts as an empty dictionary.
            return new ModbusConfigurationInfoObject
            {
                Type = confObj.Type,
                ParentType = confObj.ParentType,
                Metadata = confObj.MetaData,
                Miscellaneous = new Dictionary<string, string>
                {
                    ["Address"] = confObj.Address.ToString(),
                    ["CaseNumber"] = confObj.CaseNumber.ToString(),
                    ["IsDouble"] = confObj.IsDouble.ToString(),
                    ["ProgramVersion"] = confObj.ProgramVersion.ToString(ProgramVersionFormat)
                },
                Data = new Dictionary<string, byte[]>()
            };
        }
    }
}
