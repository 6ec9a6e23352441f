/*
 * Models one device configuration that is read from and written back to a list of raw byte pages.
 * Initialize sets the binding type and tree fetcher, creates six clone flags and replaces the port
 * list with seven ports. Translate(raw) decodes the serial number, ports, ZSC flag, clone settings
 * and header from fixed byte positions. Translate() writes the same fields into a deep copy of
 * Basis, together with passwords from AccessService. Initialize has to run before Translate(raw),
 * because decoding writes into the clone flags and ports that Initialize creates.
 */
using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.ConnectionPorts.Standard;
using IxvoNix.Core.ConnectionPorts.Strategies;
using IxvoNix.Core.DataIO.IOStrategies.DeviceSpecific;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLG.Concrete
{
    /// <summary>
    /// Defines the <see cref="SC64_MLG" />.
    /// </summary>
    public class SC64_MLG : MLGBase
    {
        /// <summary>
        /// Gets the HardwareType.
        /// </summary>
        public override int HardwareType
        {
            // Counts the MWE_Model children found by FindChildrenOfType: nine or more give 1, and
            // eight or fewer give 0.
            get => FindChildrenOfType<MWE_Model>().Count() > 8 ? 1 : 0;
        }
        #region parameters
        /// <summary>
        /// Defines the cloneAddress.
        /// </summary>
        private byte cloneAddress;

        /// <summary>
        /// Gets or sets the CloneAddress.
        /// </summary>
        [Parameter(0, 255)]
        public byte CloneAddress { get => cloneAddress; set => SetProperty(ref cloneAddress, value); }

        /// <summary>
        /// Defines the isCloneEnabled.
        /// </summary>
        private List<PrimitiveTypeBindingHelper<bool>> isCloneEnabled;

        /// <summary>
        /// Gets or sets the IsCloneEnabled.
        /// </summary>
        [Parameterizable]
        public List<PrimitiveTypeBindingHelper<bool>> IsCloneEnabled { get => isCloneEnabled; set => SetProperty(ref isCloneEnabled, value); }

        /// <summary>
        /// Defines the isSlave.
        /// </summary>
        private bool isSlave;

        /// <summary>
        /// Gets or sets a value indicating whether IsSlave.
        /// </summary>
        public bool IsSlave { get => isSlave; set => SetProperty(ref isSlave, value); }

        /// <summary>
        /// Defines the isZSCDevice.
        /// </summary>
        private bool isZSCDevice;

        /// <summary>
        /// Gets or sets a value indicating whether IsZSCDevice.
        /// </summary>
        public bool IsZSCDevice { get => isZSCDevice; set => SetProperty(ref isZSCDevice, value); }
        #endregion
        #region consturctor
        /// <summary>
        /// Json.NET uses this parameterless constructor when deserializing, so no header, ID or
        /// parent is passed to the base.
        /// </summary>
        [JsonConstructor]
        private SC64_MLG() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SC64_MLG"/> class.
        /// </summary>
        /// <param name="_header">The _header<see cref="string"/>.</param>
        /// <param name="_ID">The _ID<see cref="int"/>.</param>
        /// <param name="_parent">The _parent<see cref="ConfigurationObject"/>.</param>
        public SC64_MLG(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent)
        {
        }
        #endregion

        /// <summary>
        /// The Initialize.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            DeviceBindingType = BINDING_TYPE.DUPLICATIONS_ONLY;
            TreeFetcherStrategy = new SC64LogicalTreeFetcherStrategy();
            // The six entries map in pairs to bits 0 and 1 of byte 14 on pages 4, 5 and 6.
            IsCloneEnabled = new(Enumerable.Range(0, 6).Select(x => new PrimitiveTypeBindingHelper<bool>()));
            // Removes whatever ports the base set up, so only the seven below exist; both
            // Translate methods hand this list, in this order, to
            // MultiprocessorPortsTranslatorStrategy.
            CommPorts.Clear();
            CommPorts.Add(new SerialCommPort() { Name = "Port Komunikacyjny 1 - Światłowód" });
            CommPorts.Add(new SerialCommPort() { Name = "Port Komunikacyjny 2 - Światłowód" });
            CommPorts.Add(new SerialCommPort() { Name = "Port Komunikacyjny 3 - RS485" });
            CommPorts.Add(new SerialCommPort() { Name = "Port Komunikacyjny 4 - RS485" });
            CommPorts.Add(new SerialCommPort() { Name = "Port Komunikacyjny 5 - RS485" });
            CommPorts.Add(new ComboCommPort() { Name = "Port Komunikacyjny 6 - " });
            CommPorts.Add(new USBCommPort() { Name = "Port Komunikacyjny 7 - USB", DevicePhysicalAddress = 6 });
        }

        /// <summary>
        /// The Translate.
        /// </summary>
        /// <param name="raw">The raw<see cref="List{byte[]}"/>.</param>
        public override void Translate(List<byte[]> raw)
        {
            // A null page list leaves every property unchanged and skips the base decoding.
            if(raw == null)
            {
                return;
            }
            base.Translate(raw);
            // Turns bytes 13 to 15 of page 1 into uppercase hex without dashes, so 0x01, 0xAB,
            // 0x2F become "01AB2F"; raw must hold at least pages 0 to 6 and both label pages.
            SerialNumber = System.BitConverter.ToString(new byte[3] { raw[1][13], raw[1][14], raw[1][15] }).Replace("-", string.Empty);
            LogicPointDefinitions.Clear();
            SerialNumber = System.BitConverter.ToString(new byte[3] { raw[1][13], raw[1][14], raw[1][15] }).Replace("-", string.Empty);

            MultiprocessorPortsTranslatorStrategy.TranslateIn(raw, CommPorts.ToArray(), false);

            // Reads bit 0 of byte 1 on page 1, the same bit Translate() writes from IsZSCDevice.
            IsZSCDevice = raw[1][1].IsBitSet(0);
            // The address is read only from page 4, although Translate() writes it to pages 4, 5
            // and 6.
            CloneAddress = raw[4][15];
            IsCloneEnabled[0].Prop = raw[4][14].IsBitSet(0);
            IsCloneEnabled[1].Prop = raw[4][14].IsBitSet(1);
            IsCloneEnabled[2].Prop = raw[5][14].IsBitSet(0);
            IsCloneEnabled[3].Prop = raw[5][14].IsBitSet(1);
            IsCloneEnabled[4].Prop = raw[6][14].IsBitSet(0);
            IsCloneEnabled[5].Prop = raw[6][14].IsBitSet(1);
            // Derived from the flags: true when at least one of the six is set. Translate() does
            // not write it back.
            IsSlave = IsCloneEnabled.Any(x=> x.Prop);

            // The header label spans the two pages starting at index NumConfigurationHalfPages and
            // uses the same length and step arguments as the write path.
            Header = StandardLabelTranslator.Translate(raw[NumConfigurationHalfPages], raw[NumConfigurationHalfPages + 1], 16, 1);
        }

        /// <summary>
        /// The Translate.
        /// </summary>
        /// <returns>The <see cref="List{byte[]}"/>.</returns>
        public override List<byte[]> Translate()
        {
            // Works on a deep copy so Basis is left untouched; any byte not overwritten below
            // passes through from the template.
            List<byte[]> newBase = Basis.DeepClone();
            newBase[1][1].ToggleBit(0, IsZSCDevice);
            // Writes the hex serial back into bytes 13 to 15 of page 1, mirroring the read.
            TALMERENUtils.GetSerialBytesFromHex(SerialNumber, newBase[1], 13, 3);

            // The first four bytes of the first two entries fill bytes 3 to 6 and 7 to 10 of page
            // 1, so at least two entries of four bytes are required.
            List<byte[]> passwords = AccessService.GetPasswords(this);

            newBase[1][3] = passwords[0][0];
            newBase[1][4] = passwords[0][1];
            newBase[1][5] = passwords[0][2];
            newBase[1][6] = passwords[0][3];

            newBase[1][7] = passwords[1][0];
            newBase[1][8] = passwords[1][1];
            newBase[1][9] = passwords[1][2];
            newBase[1][10] = passwords[1][3];

            MultiprocessorPortsTranslatorStrategy.TranslateOut(newBase, CommPorts, false);
            // One clone address is repeated on each of the three clone pages.
            newBase[4][15] = CloneAddress;
            newBase[5][15] = CloneAddress;
            newBase[6][15] = CloneAddress;
            // Each flag pair goes back to the bit positions it was read from.
            newBase[4][14].ToggleBit(0, IsCloneEnabled[0].Prop);
            newBase[4][14].ToggleBit(1, IsCloneEnabled[1].Prop);
            newBase[5][14].ToggleBit(0, IsCloneEnabled[2].Prop);
            newBase[5][14].ToggleBit(1, IsCloneEnabled[3].Prop);
            newBase[6][14].ToggleBit(0, IsCloneEnabled[4].Prop);
            newBase[6][14].ToggleBit(1, IsCloneEnabled[5].Prop);

            // Writes the header into the same two label pages that Translate(raw) reads.
            StandardLabelTranslator.TranslateCopy(Header, 16, 1, new byte[][] { newBase[NumConfigurationHalfPages], newBase[NumConfigurationHalfPages + 1] });

            return newBase;
        }
    }
}
