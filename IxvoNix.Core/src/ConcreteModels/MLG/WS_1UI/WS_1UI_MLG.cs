using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.ConnectionPorts.Standard;
using IxvoNix.Core.ConnectionPorts.Strategies;
using IxvoNix.Core.Interfaces;
using System;
using System.Linq;
using System.Text;

namespace IxvoNix.Core.ConcreteModels.MLG.WS_1UI
{
    /// <summary>
    /// A class representing the 1UI module configuration.
    /// </summary>
    public class WS_1UI_MLG : MLGBase
    {
        /// <summary>
        /// The total number of parameters in configuration.
        /// </summary>
        private const int TotalNumberOfParameters = 56;
        /// <summary>
        /// The total number of options in configuration.
        /// </summary>
        private const int TotalNumberOfOptions = 256;
        /// <summary>
        /// Properties encapsulating numeric parameters in configuration.
        /// </summary>
        public NamedBinding<uint>[] Parameters { get; private set; }
        /// <summary>
        /// Properties encapsulating binary values in configuration.
        /// </summary>
        public NamedBinding<bool>[] Options { get; private set; }
        /// <summary>
        /// Default ctor for JSON serialization.
        /// </summary>
        [JsonConstructor]
        private WS_1UI_MLG() { }
        /// <summary>
        /// Ctor calling its base ctor.
        /// </summary>
        /// <param name="_header">This device's header.</param>
        /// <param name="_ID">This device's ID.</param>
        /// <param name="_parent">This device's parent.</param>
        public WS_1UI_MLG(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent) { }
        /// <summary>
        /// Initializes every parameter and option to enough named properties and configures the device communication ports.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Parameters = Enumerable.Range(1, TotalNumberOfParameters).Select(v => new NamedBinding<uint>($"Parametr {v}", 0)).ToArray();
            Options = Enumerable.Range(1, TotalNumberOfOptions).Select(v => new NamedBinding<bool>($"Opcja {v}", false)).ToArray();
            // The default ports are removed first so that the device always ends up with exactly
            // three serial ports.
            CommPorts.Clear();
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 1" });
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 2" });
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 3" });
        }
        /// <summary>
        /// Translates binary data from <paramref name="rawData"/> into runtime properties.
        /// </summary>
        /// <param name="rawData">The binary data from which the configuration should be read into the device.</param>
        public override void Translate(System.Collections.Generic.List<byte[]> rawData)
        {
            base.Translate(rawData);
            // The serial number is three bytes shown as six hex characters with no separators.
            SerialNumber = BitConverter.ToString(rawData[1], 13, 3).Replace("-", string.Empty);
            // Each password is a fixed four-byte field.
            LevelOnePassword = Encoding.UTF8.GetString(rawData[1], 3, 4);
            LevelTwoPassword = Encoding.UTF8.GetString(rawData[1], 7, 4);
            MultiprocessorPortsTranslatorStrategy.TranslateIn(rawData, CommPorts, true);
            for (int i = 0; i < Parameters.Length; ++i)
            {
                // Four 32-bit big-endian values are stored per half-page, starting at byte 1.
                // Example: parameter index 5 is on half-page 17 at byte 5. The 56 parameters fill
                // half-pages 16 to 29.
                Parameters[i].Prop = rawData[16 + (i / 4)].ToUInt32(1 + (4 * i) % 16, Endianness.BigEndian);
            }
            for (int i = 0; i < Options.Length; ++i)
            {
                // Options take 16 bytes per half-page, that is 128 bits. Example: option index 130
                // is bit 2 of byte 1 on half-page 31.
                Options[i].Prop = rawData[30 + (i / 128)][1 + ((i / 8) % 16)].IsBitSet(i % 8);
            }
        }
        /// <summary>
        /// Translates every runtime property into its binary representation.
        /// </summary>
        /// <returns>The actual binary representation of this device.</returns>
        public override System.Collections.Generic.List<byte[]> Translate()
        {
            System.Collections.Generic.List<byte[]> rawData = Basis.DeepClone();
            byte[] L1Bytes = Encoding.UTF8.GetBytes(LevelOnePassword);
            // The encoded password length is not checked; a password shorter than four bytes
            // leaves the old trailing bytes from Basis in place.
            Array.Copy(L1Bytes, 0, rawData[1], 3, L1Bytes.Length);
            byte[] L2Bytes = Encoding.UTF8.GetBytes(LevelTwoPassword);
            Array.Copy(L2Bytes, 0, rawData[1], 7, L2Bytes.Length);
            TALMERENUtils.GetSerialBytesFromHex(SerialNumber, rawData[1], 13, 3);
            MultiprocessorPortsTranslatorStrategy.TranslateOut(rawData, CommPorts, true);
            for (int i = 0; i < Parameters.Length; ++i)
            {
                rawData[16 + (i / 4)].InsertUInt32(Parameters[i].Prop, 1 + ((4 * i) % 16), Endianness.BigEndian);
            }
            for (int i = 0; i < Options.Length; ++i)
            {
                rawData[30 + (i / 128)][1 + ((i / 8) % 16)].ToggleBit(i % 8, Options[i].Prop);
            }
            return rawData;
        }
    }
}
