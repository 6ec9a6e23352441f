/*
 * Serialisable snapshot of a configuration object: the object itself as Device, plus one entry per
 * direct child in the children's order.
 */
using IxvoNix.Connect.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.DataIO.FileHandlers
{
    public class ConfigurationInfo
    {
        public ConfigurationObjectInfo Device;
        public List<ConfigurationObjectInfo> Children;

        /// <summary>
        /// Private parameterless constructor used by the JSON reader, which then sets the public
        /// fields.
        /// </summary>
        [JsonConstructor]
        private ConfigurationInfo() { }

        public ConfigurationInfo(ConfigurationObject confObj)
        {
            Device = new ConfigurationObjectInfo(confObj);
            Children = confObj.Children.Select(c => new ConfigurationObjectInfo(c)).ToList();
        }
    }
}
