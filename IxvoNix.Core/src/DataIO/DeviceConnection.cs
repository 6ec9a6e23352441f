/*
 * Ties one device's protocol to its connection medium so callers can build frames and exchange
 * data through them. Setting DeviceTypeID looks the ID up in the configuration database and stores
 * ResolvedID and ResolvedIDType, and CreateFrame then reads ResolvedID. Exchange checks viability
 * first, and an unviable connection disposes its medium and gives null. Clone copies the
 * serializable state through JSON and reattaches the same Medium and Protocol objects.
 */
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Connect;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.IOTasks;
using System;
using System.Linq;

namespace IxvoNix.Core.DataIO
{
    public class DeviceConnection : IDisposable
    {
        private byte deviceTypeID;
        private CONNECTIONPROTOCOLTYPE protocolType;
        private CONNECTIONMEDIUMTYPE mediumType;
        [JsonIgnore]
        public IConnectionMedium Medium;
        [JsonIgnore]
        public IProtocol Protocol;
        private DateTime time;
        public byte deviceInterfaceAddress { get; set; }
        public byte DeviceTypeID
        {
            get { return deviceTypeID; }
            set
            {
                deviceTypeID = value;
                // Map the device type ID to the real device ID, if a mapping exists
                var convertedDeviceID = WorldWindowToRealDeviceMap.map.GetValueOrDefault(deviceTypeID, deviceTypeID);
                // Devices are searched before modules, so when both lists hold the converted ID,
                // the device entry wins.
                ConfigurationObject actualDevice =  ConfigurationObjectDatabase.instance.Devices.FirstOrDefault(x => x.ID == convertedDeviceID);
                if(actualDevice == null)
                {
                    actualDevice = ConfigurationObjectDatabase.instance.Modules.FirstOrDefault(x => x.ID == convertedDeviceID);
                }
                if(actualDevice == null)
                {
                    // With no match, ResolvedID takes the unmapped deviceTypeID rather than the
                    // converted one, and ResolvedIDType keeps whatever it held before.
                    ResolvedID = deviceTypeID;
                    return;
                }
                ResolvedIDType = actualDevice?.Name;
                ResolvedID = actualDevice?.ID;
            }
        }

        public CONNECTIONPROTOCOLTYPE ProtocolType
        {
            get { return protocolType; }
            set { protocolType = value; }
        }

        public CONNECTIONMEDIUMTYPE MediumType
        {
            get { return mediumType; }
            set { mediumType = value; }
        }

        public string ResolvedIDType { get; set; }
        public byte fieldID { get; set; }
        public int? ResolvedID { get; set; }
        public DateTime Time
        {
            get
            {
                return time;
            }

            set
            {
                time = value;
            }
        }

        /// <summary>
        /// Leaves Medium and Protocol null and opens nothing, so Exchange on such an instance gives
        /// null until both are assigned.
        /// </summary>
        public DeviceConnection()
        {

        }

        public DeviceConnection(IProtocol _protocol, IConnectionMedium _medium)
        {
            Medium = _medium;
            Protocol = _protocol;
            // The medium is started as soon as the connection is built, so callers receive an
            // already opened connection.
            Open();
        }

        public byte[] CreateFrame(byte[] data, Enum type, byte commandNum)
        {
            // ResolvedID must already hold a value, normally through the DeviceTypeID setter,
            // because .Value throws while it is null.
            return Protocol.GetFrame(data, (byte)ResolvedID.Value, deviceInterfaceAddress, fieldID, type, commandNum);
        }

        public byte[] Exchange(byte[] data, REQUESTTYPE requestType)
        {
            if (!IsViable())
            {
                // Callers must treat null as "not sent", since by this point IsViable has already
                // disposed the medium.
                return null;
            }

           return Protocol.Exchange(data, Medium, requestType);
        }

        public void Open()
        {
            Medium?.Begin();
        }

        public bool IsViable()
        {
            // A null Medium is not caught here, because null?.IsViable() == false is false, so
            // only a null Protocol or a medium reporting false fails the check.
            if (Protocol == null || Medium?.IsViable() == false)
            {
                Dispose();
                return false;
            }

            return true;
        }

        public void Dispose()
        {
            Medium?.Dispose();
        }

        public bool IsConnected()
        {
            // Unlike Open and Dispose, this has no null check, so Medium must be set before
            // calling it.
            return Medium.Connected(); 
        }

        public virtual DeviceConnection Clone()
        {
            // Type names and references are kept so that a derived class round-trips as itself,
            // and the DeviceTypeID setter runs again on the clone during deserialization.
            var str = JsonConvert.SerializeObject(this, new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.All,
                PreserveReferencesHandling = PreserveReferencesHandling.All,
                Formatting = Formatting.Indented,
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                NullValueHandling = NullValueHandling.Include,
                ObjectCreationHandling = ObjectCreationHandling.Replace
            });

            var clone = (DeviceConnection)JsonConvert.DeserializeObject(str, this.GetType(), new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.All,
                PreserveReferencesHandling = PreserveReferencesHandling.All,
                Formatting = Formatting.Indented,
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                NullValueHandling = NullValueHandling.Include,
                ObjectCreationHandling = ObjectCreationHandling.Replace
            });

            // Medium and Protocol are JsonIgnore, so they are copied back by reference, and
            // disposing either connection disposes the medium the other one uses.
            clone.Medium = Medium;
            clone.Protocol = this.Protocol;

            return clone;
        }
    }
}
