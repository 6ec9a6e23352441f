/*
 * Describes a virtual Modbus device whose settings are held as a list of data groups, and whose
 * Configuration setter goes through SetProperty. The public constructor picks the Modbus
 * configuration fetcher and sets the device flags.
 */
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.IOStrategies;
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    public class ZBase : ConfigurationObject
    {
        private List<DataGroup> configuration = null;
        public List<DataGroup> Configuration
        {
            get { return configuration; }
            set { SetProperty(ref configuration, value, nameof(Configuration)); }
        }

        public ZBase(String _header, int _ID, ConfigurationObject _parent) :
            base(_header, _ID, _parent)
        {
            FetcherStrategy = new ModbusDeviceConfigurationFetcher();
            IsModbusDevice = true;
            IsVirtual = true;
        }

        [JsonConstructor]
        protected ZBase() { }

        /// <summary>
        /// Raw data is ignored, so this leaves Configuration untouched.
        /// </summary>
        public override void Translate(List<byte[]> rawData)
        { }

        public override List<byte[]> Translate()
        {
            throw new NotImplementedException();
        }
    }
}
