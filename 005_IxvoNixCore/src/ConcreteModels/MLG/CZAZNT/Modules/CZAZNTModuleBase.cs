using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.DataIO.IOStrategies;
using System;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules
{
    /// <summary>
    /// Base for these modules; configuration is fetched and written over Modbus and no service
    /// strategy is used.
    /// </summary>
    public class CZAZNTModuleBase : ConfigurationObject
    {

        private ushort status;
        private DateTime softwareVersion;
        private int hardwareVersion;

        public ushort Status { get => status; set => SetProperty(ref status, value); }
        public DateTime SoftwareVersion { get => softwareVersion; set => SetProperty(ref softwareVersion, value); }
        public int HardwareVersion { get => hardwareVersion; set => SetProperty(ref hardwareVersion, value); }

        /// <summary>
        /// The parameterless constructor serves JSON loading and sets none of the strategies.
        /// </summary>
        [JsonConstructor]
        public CZAZNTModuleBase() { }

        public CZAZNTModuleBase(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent)
        {
            FetcherStrategy = new ModbusDeviceConfigurationFetcher();
            WriterStrategy = new ModbusDeviceConfigurationWriter();
            ServiceStrategy = null;
        }
    }
}
