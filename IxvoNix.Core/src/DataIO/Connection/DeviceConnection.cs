/*
 * Ties one device's addressing (interface address, field ID, and a type ID resolved through a
 * prototype lookup) to an IConnection and to the protocol and medium taken from its
 * ConnectionInfo. Callers build frames with CreateFrame, then send them with ExchangeReadAsync or
 * ExchangeWriteAsync, which retry and log both directions of traffic through Reporter. Start opens
 * the medium with a request built from Info. Disable and Enable wrap Close and Start around the
 * IsDisabled flag. Setting DeviceTypeID also sets TargetName and ResolvedID.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Connect.Comparers;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Models;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Connect.Protocols.TALMERENProtocol;
using IxvoNix.Connect.Server;
using IxvoNix.Connect.Structs;

namespace IxvoNix.Core.DataIO.Connection
{
    public class DeviceConnection : ObservableModel
    {
        public bool Status { get => status; set => SetProperty(ref status, value); }
        private bool status;

        public byte DeviceTypeID
        {
            get => deviceTypeID;
            set => HandleDeviceTypeIDChanged(value);
        }

        [JsonConverter(typeof(Connect.Structs.ConnectionInfoJSONConverter))]
        public ConnectionInfo Info { get; set; }

        // Name of an object with implemented interface IDevice that node wants to connet with. Property is currently used as debug information.
        public string TargetName { get; set; }

        /// <summary>
        /// Written into TALMEREN frames as one byte, so values above 255 make CreateFrame throw.
        /// </summary>
        public int ResolvedID { get; set; }

        // fieldID
        public byte FieldID { get; set; }

        // Interface address is a number representing address of device within connection port.
        public byte DeviceInterfaceAddress { get; set; }

        // jeśli connection jest wyłączone - enabla się je tylko w opcjach - nie każdy ewentualny konektor implementuje Enable
        public bool IsDisabled { get; private set; }

        // Used to change DeviceTypeID according to HandleDeviceTypeIDChanged method.
        private byte deviceTypeID;

        private MEDIUM_TYPE _mediumType;
        private PROTOCOL_TYPE _protocolType;
        private IConnection _connection;

        /// <summary>
        /// Protocol and medium are copied out of Info once here, so replacing Info later does not
        /// change how CreateFrame builds frames. When no connection is passed, a DirectConnection
        /// is made.
        /// </summary>
        public DeviceConnection(ConnectionInfo connectionInfo, IConnection connectionInstance = null)
        {
            Info = connectionInfo;          
            _protocolType = Info.Protocol;
            _mediumType = Info.Medium;           
            _connection = connectionInstance ?? new DirectConnection();
        }

        /// <summary>
        /// Used by JSON deserialization; it sets no connection, protocol or medium. Clone fills
        /// these in afterwards, while DeviceConnectionFactory.Create(DeviceConnection) builds a
        /// fresh instance from the deserialized one's values.
        /// </summary>
        [JsonConstructor]
        private DeviceConnection()
        {            
        }

        /// <summary>
        /// Sends the frame up to numberOfTries times, checking cancellation before each try, and
        /// passes the request type's numeric value as the timeout multiplier. A valid response is
        /// returned when there is no confirmation callback or the callback accepts it. No response,
        /// or a valid response the callback rejects, ends the loop at once; any other response type
        /// leads to another try. For example, with 3 tries, two non-valid responses followed by a
        /// valid one return the third frame. A numberOfTries of 0 returns null without sending.
        /// </summary>
        public async Task<byte[]> ExchangeReadAsync(byte[] data, REQUEST_TYPE requestType = REQUEST_TYPE.READ, CancellationToken ct = default, int numberOfTries = 3, Func<byte[], bool> dataReceivedConfirmation = null)
        {
            var timeoutMultiplier = (int)requestType;
            for (var i = 0; i < numberOfTries; i++)
            {
                ct.ThrowIfCancellationRequested();

                var result = await _connection.ExchangeAsync(data, timeoutMultiplier);
                ReportResult(result);

                if (result.ResponseType == RESPONSE_TYPE.NO_RESPONSE)
                {
                    break;
                }
                else if (result.ResponseType == RESPONSE_TYPE.RESPONSE_VALID)
                {
                    if (dataReceivedConfirmation == null || dataReceivedConfirmation(result.Frame))
                    {
                        return result.Frame;
                    }
                    else
                    {
                        break;
                    }                    
                }
            }

            return null;
        }

        /// <summary>
        /// Makes a single attempt with no retry or confirmation check, and returns the whole Result
        /// so the caller can inspect its response type and frame.
        /// </summary>
        public async Task<Result> AdvancedExchangeRead(byte[] data, REQUEST_TYPE requestType = REQUEST_TYPE.READ)
        {
            var result = await _connection.ExchangeAsync(data, Convert.ToInt32(requestType));
            ReportResult(result);
            return result;
        }

        /// <summary>
        /// True only when ExchangeReadAsync returned a frame the confirmation accepted; it uses the
        /// WRITE timeout multiplier.
        /// </summary>
        public async Task<bool> ExchangeWriteAsync(byte[] data, Func<byte[], bool> dataReceivedConfirmation, CancellationToken ct = default, int numberOfTries = 3)
        {
            return await ExchangeReadAsync(data, REQUEST_TYPE.WRITE, ct, numberOfTries, dataReceivedConfirmation) != null;
        }

        public async Task<byte[]> ReadAsync(REQUEST_TYPE requesType = REQUEST_TYPE.READ)
        {
            var result = await _connection.ReadAsync((int)requesType);
            ReportResult(result);
            return result.Frame;
        }

        /// <summary>
        /// Blocks the calling thread until ReadAsync completes, reading with the READ multiplier.
        /// </summary>
        public byte[] Read()
        {
            return ReadAsync().Result;
        }

        public async Task<bool> WriteAsync(byte[] data)
        {
            var result = await _connection.WriteAsync(data);
            ReportResult(result);
            return result.Success;
        }

        public bool Write(byte[] data)
        {
            return WriteAsync(data).Result;
        }

        /// <summary>
        /// Unlike ReadAsync, this does not pass the result to ReportResult, so the traffic is not
        /// logged.
        /// </summary>
        public async Task<byte[]> ReadDirectAsync()
        {
            var result = await _connection.ReadDirectAsync((int)REQUEST_TYPE.READ);
            return result.Frame;
        }

        public byte[] ReadDirect()
        {
            return ReadAsync().Result;
        }

        /// <summary>
        /// This is not logged through ReportResult either; only the success flag is returned.
        /// </summary>
        public async Task<bool> WriteDirectAsync(byte[] data)
        {
            var result = await _connection.WriteDirectAsync(data);
            return result.Success;
        }

        public bool WriteDirect(byte[] data)
        {
            return WriteAsync(data).Result;
        }

        /// <summary>
        /// TALMEREN frames carry the resolved ID, interface address and field ID, while Modbus
        /// frames, for both RTU and TCP, use only the interface address. IEC 60870-5-103 is
        /// recognised but refused with NotSupportedException, and any other value throws
        /// ArgumentException.
        /// </summary>
        public byte[] CreateFrame(byte[] data, Enum type, byte commandNum = 0, byte special = 0)
        {
            switch (_protocolType)
            {
                case PROTOCOL_TYPE.TALMEREN:
                    return TALMERENFrameFactory.Create(data, Convert.ToByte(ResolvedID), DeviceInterfaceAddress, FieldID, type, commandNum, special);
                case PROTOCOL_TYPE.MODBUS_RTU:
                case PROTOCOL_TYPE.MODBUS_TCP:
                    return ModbusFrameFactory.Create(data, DeviceInterfaceAddress, type);
                case PROTOCOL_TYPE.IEC60870_5_103:
                    throw new NotSupportedException($"Protocol type {_protocolType} is not supported.");
                default:
                    throw new ArgumentException($"Invalid protocol type, value {_protocolType}");
            }
        }

        // used in logger
        public override string ToString()
        {
            // The text names the target and interface address. For serial info it adds the port
            // name and bit rate, and for Ethernet info the address and port; other info types give
            // only the first line.
            if (Info is SerialConnectionInfo info)
            {
                return $"Urządzenie {TargetName} Adres {DeviceInterfaceAddress}{Environment.NewLine}" +
                       $"Medium {info.PortName}:{info.BaudRate}";
            }

            if (Info is EthernetConnectionInfo info_)
            {
                return $"Urządzenie {TargetName} Adres {DeviceInterfaceAddress}{Environment.NewLine}" +
                       $"Medium {info_.Address}:{info_.Port}";
            }

            return $"Urządzenie {TargetName} Adres {DeviceInterfaceAddress}{Environment.NewLine}";
        }

        /// <summary>
        /// Public properties are copied through a JSON round trip, then the private protocol,
        /// medium and connection fields are set by hand because serialization does not carry them.
        /// The copy shares the same IConnection object, so opening or closing either one acts on
        /// the same handler.
        /// </summary>
        public DeviceConnection Clone()
        {
            var json = JsonConvert.SerializeObject(this);
            var deviceConnection = JsonConvert.DeserializeObject<DeviceConnection>(json);
            deviceConnection._mediumType = _mediumType;
            deviceConnection._protocolType = _protocolType;
            deviceConnection._connection = _connection;

            return deviceConnection;
        }

        /// <summary>
        /// The raw value is stored as given, but the lookup uses its mapped ID when
        /// WorldWindowToRealDeviceMap has one, and device prototypes are searched before module
        /// prototypes. If neither matches, TargetName becomes empty and ResolvedID falls back to
        /// the raw DeviceTypeID. For example, a value with no map entry and no prototype yields a
        /// ResolvedID equal to itself.
        /// </summary>
        private void HandleDeviceTypeIDChanged(byte inputValue)
        {
            deviceTypeID = inputValue;
            var translatedID = WorldWindowToRealDeviceMap.map.GetValueOrDefault(deviceTypeID, deviceTypeID);

            var gizmo = (IReadOnlyConfigurationObject)ConfigurationObjectDatabase.GetDevicePrototype(translatedID)
                     ?? ConfigurationObjectDatabase.GetModulePrototype(translatedID);

            TargetName = gizmo?.Name ?? string.Empty;
            ResolvedID = gizmo?.ID ?? DeviceTypeID;
        }
        /// <summary>
        /// A disabled connection returns false without opening. Status records whether the open
        /// succeeded, and IsValidAsync is awaited only after a successful open; the result is true
        /// only when both pass.
        /// </summary>
        public async Task<bool> Start()
        {
            if (IsDisabled)
            {
                return false;
            }
            Status = await _connection.OpenAsync(CreateRequest(Info));
            return Status && await _connection.IsValidAsync();
        }

        /// <summary>
        /// Status becomes false when the close succeeds and stays true when it fails.
        /// </summary>
        public async Task Close()
        {
            var result = await _connection.CloseAsync();
            Status = !result;
        }

        /// <summary>
        /// Always returns true, whatever the close result; IsDisabled then makes Start return false
        /// until Enable is called.
        /// </summary>
        public async Task<bool> Disable()
        {
            await Close();
            return IsDisabled = true;
        }

        public Task<bool> Enable()
        {
            IsDisabled = false;
            return Start();
        }

        /// <summary>
        /// A missing connection counts as not connected instead of throwing.
        /// </summary>
        public async Task<bool> IsConnected()
        {
            return _connection == null ? false : await _connection?.IsConnectedAsync();
        }

        /// <summary>
        /// Serial and Ethernet are the only supported info types; any other type throws. Also the
        /// request a script's OPEN line (Script.MediumInfo) opens its medium with.
        /// </summary>
        public static ConnectionRequest CreateRequest(ConnectionInfo info)
        {
            // The serial request keeps the medium from info, so both serial kinds pass through,
            // while the Ethernet request always uses MEDIUM_TYPE.ETHERNET.
            if (info is SerialConnectionInfo serial)
            {
                return new ConnectionRequest
                {
                    #region  Set medium parameters.
                    Medium = info.Medium,
                    Protocol = serial.Protocol,
                    Timeout = serial.Timeout,
                    PortName = serial.PortName,
                    BaudRate = serial.BaudRate,
                    DataBits = serial.DataBits,
                    Parity = serial.Parity,
                    StopBits = serial.StopBits
                    #endregion
                };   
            }

            if (info is EthernetConnectionInfo ethernet)
            {
                return new ConnectionRequest
                {
                    Medium = MEDIUM_TYPE.ETHERNET,
                    Protocol = ethernet.Protocol,
                    Timeout = ethernet.Timeout,
                    Address = ethernet.Address,
                    Port = ethernet.Port
                };
            }

            throw new NotSupportedException("Specified ConnectionInfo type is not supported.");
        }

        /// <summary>
        /// Outgoing text is logged before incoming text, and empty or null entries are skipped.
        /// </summary>
        private void ReportResult(Result result)
        {
            if (string.IsNullOrEmpty(result.Output) == false)
            {
                Reporter.LogCommunication(result.Output);
            }

            if (string.IsNullOrEmpty(result.Input) == false)
            {
                Reporter.LogCommunication(result.Input);
            }
        }
    }
}
