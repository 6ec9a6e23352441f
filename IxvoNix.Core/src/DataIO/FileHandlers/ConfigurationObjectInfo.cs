using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.DataIO.FileHandlers
{
    /// <summary>
    /// What a configuration file keeps of one object: its type, its basis with the CRC-32 of it, its
    /// metadata and, by position, the address, case number, IsDouble flag and program version.
    /// </summary>
    public class ConfigurationObjectInfo
    {
        public Type Type;
        public List<byte[]> Basis;
        public uint Checksum;
        public string MetaData;
        public List<Property> Properties;

        [JsonConstructor]
        private ConfigurationObjectInfo() { }

        public ConfigurationObjectInfo(ConfigurationObject confObj)
        {
            Type = confObj.GetType();
            // The pages as the model now holds them, so edits made since the last read are kept.
            Basis = confObj.Translate();
            Checksum = CheckSum32.Compute(Basis);
            MetaData = confObj.MetaData;
            // The readers take these by position, so the order must stay as it is.
            Properties = new List<Property>
            {
                new Property(confObj, confObj.Address),
                new Property(confObj, confObj.CaseNumber),
                new Property(confObj, confObj.IsDouble),
                new Property(confObj, confObj.ProgramVersion)
            };
        }
    }
}
