/*
 * Converts one device configuration to and from a list of byte frames, in both directions.
 * Initialize fills the settings lists with fixed counts, builds seven communication ports and
 * loads this model's input logic point layout (_points) from the database. Both Translate methods
 * need that, so Initialize must run first. Translate() copies the base frame template and writes
 * into it: passwords, serial number and logic version in frame 1, ports, mask bits, buttons,
 * timers and options in frames 48–51, logic point addresses and bits in paired frames i and i+8,
 * and the label in the last two frames. Translate(raw) reads the same positions back.
 */
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.ConnectionPorts.Standard;
using IxvoNix.Core.ConnectionPorts.Strategies;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace IxvoNix.Core.ConcreteModels.MLG.Concrete
{
    /// <summary>
    /// Device model whose settings sit in four fixed-length binding lists and two bytes. The list
    /// lengths set in Initialize (71, 22, 6, 24) must match the highest indices the two Translate
    /// methods use, or they throw ArgumentOutOfRangeException.
    /// </summary>
    public class ATS9_MLG : MLGBase
    {
        /// <summary>
        /// Logical mask.
        /// </summary>
        private List<PrimitiveTypeBindingHelper<bool>> logicalPointsMasks;

        /// <summary>
        /// Timer settings.
        /// </summary>
        private List<PrimitiveTypeBindingHelper<int>> timerSettings;

        /// <summary>
        /// PPZ buttons.
        /// </summary>
        private List<PrimitiveTypeBindingHelper<PPZBUTTON>> ppzButtons;

        /// <summary>
        /// Options.
        /// </summary>
        private List<PrimitiveTypeBindingHelper<bool>> options;

        /// <summary>
        /// CntBlZow setting.
        /// </summary>
        private byte cntBlZow;

        /// <summary>
        /// Logic version.
        /// </summary>
        private byte logicVersion;

        /// <summary>
        /// Logical mask.
        /// </summary>
        public List<PrimitiveTypeBindingHelper<bool>> LogicalPointsMasks
        {
            get
            {
                return this.logicalPointsMasks;
            }

            set
            {
                // A replacement list must still hold at least 71 entries, because both Translate
                // methods address positions 0 to 70 directly.
                SetProperty(ref this.logicalPointsMasks, value);
            }
        }

        /// <summary>
        /// Timer settings.
        /// </summary>
        public List<PrimitiveTypeBindingHelper<int>> TimerSettings
        {
            get
            {
                return this.timerSettings;
            }

            set
            {
                // Needs at least 22 entries: positions 0–10 go to frame 49 and 11–21 go to frame
                // 51.
                SetProperty(ref this.timerSettings, value);
            }
        }

        /// <summary>
        /// PPZ buttons.
        /// </summary>
        public List<PrimitiveTypeBindingHelper<PPZBUTTON>> PpzButtons
        {
            get
            {
                return this.ppzButtons;
            }

            set
            {
                // Needs at least 6 entries, which map one-to-one onto bytes 10–15 of frame 48.
                SetProperty(ref this.ppzButtons, value);
            }
        }

        /// <summary>
        /// Options.
        /// </summary>
        public List<PrimitiveTypeBindingHelper<bool>> Options
        {
            get
            {
                return this.options;
            }

            set
            {
                // Needs at least 24 entries, which are packed as bits into bytes 1–3 of frame 50.
                SetProperty(ref this.options, value);
            }
        }

        /// <summary>
        /// CntBlZow setting.
        /// </summary>
        public byte CntBlZow
        {
            get
            {
                return this.cntBlZow;
            }

            set
            {
                // Written to and read from byte 15 of frame 51.
                SetProperty(ref this.cntBlZow, value);
            }
        }

        /// <summary>
        /// Logic version.
        /// </summary>
        public byte LogicVersion
        {
            get
            {
                return this.logicVersion;
            }

            set
            {
                // Written to and read from byte 2 of frame 1.
                SetProperty(ref this.logicVersion, value);
            }
        }

        /// <summary>
        /// List of logic points.
        /// </summary>
        private List<LogicPointDefinition> _points;

        /// <summary>
        /// Standard constructor.
        /// </summary>
        [JsonConstructor]
        private ATS9_MLG() { }

        /// <summary>
        /// Constructs a new "ATS9_MLG".
        /// </summary>
        /// <param name="_header">Object header.</param>
        /// <param name="_ID">Object ID.</param>
        /// <param name="_parent">Object's parent.</param>
        public ATS9_MLG(string _header, int _ID, ConfigurationObject _parent)
            : base(_header, _ID, _parent)
        {
        }

        /// <summary>
        /// Initializes base properties for device.
        /// </summary>
        public override void Initialize()
        {
            // The base setup runs first, so the values set below take precedence over anything it
            // sets for these members.
            base.Initialize();
            DeviceBindingType = BINDING_TYPE.LOGIC_POINTS_ONLY;
            LogicalPointsMasks = new List<PrimitiveTypeBindingHelper<bool>>();
            // 71 masks: indices 0–42 and 67–70 live in frame 48, and 43–66 live in frame 49. See
            // Translate for the exact byte and bit of each.
            for (int i = 0; i < 71; i++)
            {
                LogicalPointsMasks.Add(new PrimitiveTypeBindingHelper<bool>());
            }

            TimerSettings = new List<PrimitiveTypeBindingHelper<int>>();
            // 22 timers, sent as one byte each in two groups of 11.
            for (int i = 0; i < 22; i++)
            {
                TimerSettings.Add(new PrimitiveTypeBindingHelper<int>());
            }

            PpzButtons = new List<PrimitiveTypeBindingHelper<PPZBUTTON>>();
            // 6 button settings, one byte each in frame 48.
            for (int i = 0; i < 6; i++)
            {
                PpzButtons.Add(new PrimitiveTypeBindingHelper<PPZBUTTON>());
            }

            Options = new List<PrimitiveTypeBindingHelper<bool>>();
            // 24 option flags, eight per byte across three bytes.
            for (int i = 0; i < 24; i++)
            {
                Options.Add(new PrimitiveTypeBindingHelper<bool>());
            }

            // Clearing first leaves exactly the seven ports below. The order of the adds fixes
            // each port's index in CommPorts, which the port translator walks through.
            CommPorts.Clear();
            CommPorts.Add(new SerialCommPort()
            {
                Name = "Port Komunikacyjny 1 -  Światłowód"
            });
            CommPorts.Add(new SerialCommPort()
            {
                Name = "Port Komunikacyjny 2 -  Światłowód"
            });
            CommPorts.Add(new SerialCommPort()
            {
                Name = "Port Komunikacyjny 3 -  RS485"
            });
            CommPorts.Add(new SerialCommPort()
            {
                Name = "Port Komunikacyjny 4 -  RS485"
            });
            CommPorts.Add(new SerialCommPort()
            {
                Name = "Port Komunikacyjny 5 -  RS485"
            });
            CommPorts.Add(new ComboCommPort()
            {
                Name = "Port Komunikacyjny 6 - "
            });
            // Only this port is given a DevicePhysicalAddress, with the value 6.
            CommPorts.Add(new USBCommPort()
            {
                Name = "Port Komunikacyjny 7 - USB",
                DevicePhysicalAddress = 6
            });
            // These definitions give each logic point its Page (frame index) and ByteOrder (byte
            // within the frame). Both Translate methods call Max and Min on this list, so it must
            // be non-empty, or LINQ throws InvalidOperationException.
            _points = IxvoNixDatabaseConnection.ReadLogicPoints("ATS9_MLG", LOGIC_POINT_TYPE.INPUT).ToList();
        }

        /// <summary>
        /// Translates an object into an enumerable of byte arrays that is ready to send to the
        /// device.
        /// </summary>
        /// <returns>Translated message of type "List{byte[]}".</returns>
        public override List<byte[]> Translate()
        {
            // Works on a deep copy so that filling in this configuration never changes the shared
            // Basis template between calls.
            List<byte[]> ByArray = Cloner.DeepClone(base.Basis);

            // Bytes 3–6 are zeroed before writing, because GetBytes writes only as many bytes as
            // the password encodes to. For example, "12" sets bytes 3–4 and leaves 5–6 at zero.
            Array.Clear(ByArray[1], 3, 4);
            ASCIIEncoding.UTF8.GetBytes(this.LevelOnePassword, 0, this.LevelOnePassword.Length, ByArray[1], 3);

            // Same scheme for the second password in bytes 7–10.
            Array.Clear(ByArray[1], 7, 4);
            ASCIIEncoding.UTF8.GetBytes(this.LevelTwoPassword, 0, this.LevelTwoPassword.Length, ByArray[1], 7);

            // The hex serial string is written as three bytes at offsets 13–15. Translate(raw)
            // rebuilds it from the same three bytes.
            TALMERENUtils.GetSerialBytesFromHex(this.SerialNumber, ByArray[1], 13, 3);

            ByArray[1][2] = this.LogicVersion;

            MultiprocessorPortsTranslatorStrategy.TranslateOut(ByArray, this.CommPorts, false);

            // l is the byte index within frame 48, starting at 1, and each l++ moves to the next
            // byte. Bit positions are listed explicitly because the bytes carry 2, 7, 6, 6, 8, 1,
            // 8, 5 and 4 masks. Translate(raw) reads back exactly the same byte and bit positions.
            int l = 1;
            BitUtils.ToggleBit(ref ByArray[48][l], 0, this.LogicalPointsMasks[0].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 1, this.LogicalPointsMasks[1].Prop);
            l++;

            BitUtils.ToggleBit(ref ByArray[48][l], 0, this.LogicalPointsMasks[2].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 1, this.LogicalPointsMasks[3].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 2, this.LogicalPointsMasks[4].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 3, this.LogicalPointsMasks[5].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 4, this.LogicalPointsMasks[6].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 5, this.LogicalPointsMasks[7].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 6, this.LogicalPointsMasks[8].Prop);

            l++;
            BitUtils.ToggleBit(ref ByArray[48][l], 0, this.LogicalPointsMasks[9].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 1, this.LogicalPointsMasks[10].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 2, this.LogicalPointsMasks[11].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 3, this.LogicalPointsMasks[12].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 4, this.LogicalPointsMasks[13].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 5, this.LogicalPointsMasks[14].Prop);

            l++;
            BitUtils.ToggleBit(ref ByArray[48][l], 0, this.LogicalPointsMasks[15].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 1, this.LogicalPointsMasks[16].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 2, this.LogicalPointsMasks[17].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 3, this.LogicalPointsMasks[18].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 4, this.LogicalPointsMasks[19].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 5, this.LogicalPointsMasks[20].Prop);

            l++;
            BitUtils.ToggleBit(ref ByArray[48][l], 0, this.LogicalPointsMasks[21].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 1, this.LogicalPointsMasks[22].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 2, this.LogicalPointsMasks[23].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 3, this.LogicalPointsMasks[24].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 4, this.LogicalPointsMasks[25].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 5, this.LogicalPointsMasks[26].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 6, this.LogicalPointsMasks[27].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 7, this.LogicalPointsMasks[28].Prop);
            l++;

            BitUtils.ToggleBit(ref ByArray[48][l], 0, this.LogicalPointsMasks[29].Prop);

            l++;
            BitUtils.ToggleBit(ref ByArray[48][l], 0, this.LogicalPointsMasks[30].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 1, this.LogicalPointsMasks[31].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 2, this.LogicalPointsMasks[32].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 3, this.LogicalPointsMasks[33].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 4, this.LogicalPointsMasks[34].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 5, this.LogicalPointsMasks[35].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 6, this.LogicalPointsMasks[36].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 7, this.LogicalPointsMasks[37].Prop);

            l++;
            BitUtils.ToggleBit(ref ByArray[48][l], 0, this.LogicalPointsMasks[38].Prop);
            // Masks 67–70 share byte 8 with mask 38 (bits 1–4), out of index order. Keep this
            // pairing the same in both Translate methods.
            BitUtils.ToggleBit(ref ByArray[48][l], 1, this.LogicalPointsMasks[67].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 2, this.LogicalPointsMasks[68].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 3, this.LogicalPointsMasks[69].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 4, this.LogicalPointsMasks[70].Prop);

            l++;
            BitUtils.ToggleBit(ref ByArray[48][l], 0, this.LogicalPointsMasks[39].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 1, this.LogicalPointsMasks[40].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 2, this.LogicalPointsMasks[41].Prop);
            BitUtils.ToggleBit(ref ByArray[48][l], 3, this.LogicalPointsMasks[42].Prop);

            // l restarts at 1 for frame 49, whose bytes 1–4 each carry six masks (43–66).
            l = 1;
            BitUtils.ToggleBit(ref ByArray[49][l], 0, this.LogicalPointsMasks[43].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 1, this.LogicalPointsMasks[44].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 2, this.LogicalPointsMasks[45].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 3, this.LogicalPointsMasks[46].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 4, this.LogicalPointsMasks[47].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 5, this.LogicalPointsMasks[48].Prop);

            l++;
            BitUtils.ToggleBit(ref ByArray[49][l], 0, this.LogicalPointsMasks[49].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 1, this.LogicalPointsMasks[50].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 2, this.LogicalPointsMasks[51].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 3, this.LogicalPointsMasks[52].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 4, this.LogicalPointsMasks[53].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 5, this.LogicalPointsMasks[54].Prop);

            l++;
            BitUtils.ToggleBit(ref ByArray[49][l], 0, this.LogicalPointsMasks[55].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 1, this.LogicalPointsMasks[56].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 2, this.LogicalPointsMasks[57].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 3, this.LogicalPointsMasks[58].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 4, this.LogicalPointsMasks[59].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 5, this.LogicalPointsMasks[60].Prop);

            l++;
            BitUtils.ToggleBit(ref ByArray[49][l], 0, this.LogicalPointsMasks[61].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 1, this.LogicalPointsMasks[62].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 2, this.LogicalPointsMasks[63].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 3, this.LogicalPointsMasks[64].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 4, this.LogicalPointsMasks[65].Prop);
            BitUtils.ToggleBit(ref ByArray[49][l], 5, this.LogicalPointsMasks[66].Prop);

            // Option i goes to byte 1 + i/8, bit i%8. For example, option 13 lands in byte 2, bit
            // 5.
            for (int i = 0; i < 24; i++)
            {
                BitUtils.ToggleBit(ref ByArray[50][1 + (i / 8)], i % 8, this.Options[i].Prop);
            }

            for (int i = 0; i < 6; i++)
            {
                // Each button enum value is cast to a byte, so only its low 8 bits are sent.
                ByArray[48][10 + i] = (byte)this.PpzButtons[i].Prop;
            }

            for (int i = 0; i < 11; i++)
            {
                // Timers 0–10 fill frame 49 bytes 5–15, right after the mask bytes 1–4. The
                // int-to-byte cast keeps only the low 8 bits, so 300 would be sent as 44.
                ByArray[49][5 + i] = (byte)this.TimerSettings[i + 0].Prop;
            }

            for (int i = 0; i < 11; i++)
            {
                // Timers 11–21 fill frame 51 bytes 1–11.
                ByArray[51][1 + i] = (byte)this.TimerSettings[i + 11].Prop;
            }

            ByArray[51][15] = this.CntBlZow;

            // Only pages spanned by the loaded definitions are visited. Each page i holds point
            // addresses, and frame i + 8 holds the matching bit masks, so i + 8 must also be a
            // valid frame index.
            int MaxPage = this._points.Max(x => x.Page);
            int MinPage = this._points.Min(x => x.Page);
            
            for (int i = MinPage; i <= MaxPage; i++)
            {
                for (int j = 1; j <= 15; j++)
                {
                    // Looks up the slot defined at this page and byte. Slots with no definition
                    // keep whatever the Basis copy held.
                    var filteredDef = this._points.Find(x => x.Page == i && x.ByteOrder == j)?.Clone() as LogicPointDefinition;
                    if (filteredDef != null)
                    {
                        // Matches the database slot to the configured logic point by Name. The
                        // first configured point with that name wins.
                        var def = this.LogicPointDefinitions.FirstOrDefault(x => x.Name == filteredDef.Name);
                        if (def != null)
                        {
                            // The address goes in frame i, and frame i + 8 gets a single bit at
                            // Bitpos - 1, so Bitpos is 1-based. For example, Bitpos 3 sets only
                            // bit index 2, after the byte is zeroed.
                            ByArray[i][j] = def.Address;
                            ByArray[i + 8][j] = 0;
                            BitUtils.SetBit(ref ByArray[i + 8][j], def.Bitpos - 1);
                        }
                        else
                        {
                            // A slot known to the layout but not used by this configuration is
                            // marked with address 255 and an empty bit byte. Translate(raw) treats
                            // 255 as empty.
                            ByArray[i][j] = 255;
                            ByArray[i + 8][j] = 0;
                        }
                    }
                }
            }

            // The Header label is written into the last two frames. The same 16 and 1 arguments
            // are used when Translate(raw) reads it back.
            StandardLabelTranslator.TranslateCopy(this.Header, 16, 1, new byte[][] { ByArray[ByArray.Count - 2], ByArray[ByArray.Count - 1] });

            return ByArray;
        }

        /// <summary>
        /// Translates an enumerable of byte arrays into a corresponding device object.
        /// </summary>
        /// <param name="raw">Translated message of type "List{byte[]}".</param>
        public override void Translate(List<byte[]> raw)
        {
            // Base fields are read first. The existing LogicPointDefinitions collection is
            // emptied, and then replaced below, so anything still holding the old instance sees it
            // empty.
            base.Translate(raw);
            LogicPointDefinitions.Clear();
            // BitConverter gives pairs like "12-AB-03". Removing the dashes gives "12AB03", the
            // form Translate() parses back.
            this.SerialNumber = BitConverter.ToString(raw[1], 13, 3).Replace("-", string.Empty);
            this.LogicVersion = raw[1][2];
            // Exactly four bytes are decoded for each password, so zero padding from a short
            // password becomes trailing '\0' characters in the string.
            this.LevelOnePassword = ASCIIEncoding.UTF8.GetString(raw[1], 3, 4);
            this.LevelTwoPassword = ASCIIEncoding.UTF8.GetString(raw[1], 7, 4);

            MultiprocessorPortsTranslatorStrategy.TranslateIn(raw, this.CommPorts, false);

            LogicPointDefinitions = new SafeObservableCollection<LogicPointDefinition>();
            // Visits the same page range as Translate(), taken from the database layout, not from
            // the received data.
            var MaxPage = this._points.Max(x => x.Page);
            var MinPage = this._points.Min(x => x.Page);
            for (int i = MinPage; i <= MaxPage; i++)
            {
                for (int j = 1; j <= 15; j++)
                {
                    // 255 marks an empty slot, so no definition is created for it.
                    if (raw[i][j] != 255)
                    {
                        // Cloned so that setting Address and Bitpos does not change the shared
                        // layout entries in _points.
                        var def = this._points.Find(x => x.Page == i && x.ByteOrder == j)?.Clone() as LogicPointDefinition;
                        if (def != null)
                        {
                            def.Address = raw[i][j];
                            byte bitPos = 0;
                            // Scans from bit 7 down, so the highest set bit wins. If no bit is
                            // set, bitPos stays 0 and Bitpos becomes 1. For example, a byte with
                            // bits 0 and 2 set gives Bitpos 3.
                            for (int k = 7; k >= 0; k--)
                            {
                                if (BitUtils.IsBitSet(raw[i + 8][j], k))
                                {
                                    bitPos = (byte)k;
                                    break;
                                }
                            }
                            def.Bitpos = (byte)(bitPos + 1);
                            LogicPointDefinitions.Add(def);
                        }
                    }
                }
            }

            // Reads masks from the same byte and bit positions Translate() writes, including masks
            // 67–70 in byte 8 of frame 48.
            int l = 1;
            LogicalPointsMasks[0].Prop = BitUtils.IsBitSet(raw[48][l], 0);
            LogicalPointsMasks[1].Prop = BitUtils.IsBitSet(raw[48][l], 1);
            l++;
            LogicalPointsMasks[2].Prop = BitUtils.IsBitSet(raw[48][l], 0);
            LogicalPointsMasks[3].Prop = BitUtils.IsBitSet(raw[48][l], 1);
            LogicalPointsMasks[4].Prop = BitUtils.IsBitSet(raw[48][l], 2);
            LogicalPointsMasks[5].Prop = BitUtils.IsBitSet(raw[48][l], 3);
            LogicalPointsMasks[6].Prop = BitUtils.IsBitSet(raw[48][l], 4);
            LogicalPointsMasks[7].Prop = BitUtils.IsBitSet(raw[48][l], 5);
            LogicalPointsMasks[8].Prop = BitUtils.IsBitSet(raw[48][l], 6);

            l++;
            LogicalPointsMasks[9].Prop = BitUtils.IsBitSet(raw[48][l], 0);
            LogicalPointsMasks[10].Prop = BitUtils.IsBitSet(raw[48][l], 1);
            LogicalPointsMasks[11].Prop = BitUtils.IsBitSet(raw[48][l], 2);
            LogicalPointsMasks[12].Prop = BitUtils.IsBitSet(raw[48][l], 3);
            LogicalPointsMasks[13].Prop = BitUtils.IsBitSet(raw[48][l], 4);
            LogicalPointsMasks[14].Prop = BitUtils.IsBitSet(raw[48][l], 5);

            l++;
            LogicalPointsMasks[15].Prop = BitUtils.IsBitSet(raw[48][l], 0);
            LogicalPointsMasks[16].Prop = BitUtils.IsBitSet(raw[48][l], 1);
            LogicalPointsMasks[17].Prop = BitUtils.IsBitSet(raw[48][l], 2);
            LogicalPointsMasks[18].Prop = BitUtils.IsBitSet(raw[48][l], 3);
            LogicalPointsMasks[19].Prop = BitUtils.IsBitSet(raw[48][l], 4);
            LogicalPointsMasks[20].Prop = BitUtils.IsBitSet(raw[48][l], 5);

            l++;
            LogicalPointsMasks[21].Prop = BitUtils.IsBitSet(raw[48][l], 0);
            LogicalPointsMasks[22].Prop = BitUtils.IsBitSet(raw[48][l], 1);
            LogicalPointsMasks[23].Prop = BitUtils.IsBitSet(raw[48][l], 2);
            LogicalPointsMasks[24].Prop = BitUtils.IsBitSet(raw[48][l], 3);
            LogicalPointsMasks[25].Prop = BitUtils.IsBitSet(raw[48][l], 4);
            LogicalPointsMasks[26].Prop = BitUtils.IsBitSet(raw[48][l], 5);
            LogicalPointsMasks[27].Prop = BitUtils.IsBitSet(raw[48][l], 6);
            LogicalPointsMasks[28].Prop = BitUtils.IsBitSet(raw[48][l], 7);
            
            l++;
            LogicalPointsMasks[29].Prop = BitUtils.IsBitSet(raw[48][l], 0);

            l++;
            LogicalPointsMasks[30].Prop = BitUtils.IsBitSet(raw[48][l], 0);
            LogicalPointsMasks[31].Prop = BitUtils.IsBitSet(raw[48][l], 1);
            LogicalPointsMasks[32].Prop = BitUtils.IsBitSet(raw[48][l], 2);
            LogicalPointsMasks[33].Prop = BitUtils.IsBitSet(raw[48][l], 3);
            LogicalPointsMasks[34].Prop = BitUtils.IsBitSet(raw[48][l], 4);
            LogicalPointsMasks[35].Prop = BitUtils.IsBitSet(raw[48][l], 5);
            LogicalPointsMasks[36].Prop = BitUtils.IsBitSet(raw[48][l], 6);
            LogicalPointsMasks[37].Prop = BitUtils.IsBitSet(raw[48][l], 7);

            l++;
            LogicalPointsMasks[38].Prop = BitUtils.IsBitSet(raw[48][l], 0);
            LogicalPointsMasks[67].Prop = BitUtils.IsBitSet(raw[48][l], 1);
            LogicalPointsMasks[68].Prop = BitUtils.IsBitSet(raw[48][l], 2);
            LogicalPointsMasks[69].Prop = BitUtils.IsBitSet(raw[48][l], 3);
            LogicalPointsMasks[70].Prop = BitUtils.IsBitSet(raw[48][l], 4);

            l++;
            LogicalPointsMasks[39].Prop = BitUtils.IsBitSet(raw[48][l], 0);
            LogicalPointsMasks[40].Prop = BitUtils.IsBitSet(raw[48][l], 1);
            LogicalPointsMasks[41].Prop = BitUtils.IsBitSet(raw[48][l], 2);
            LogicalPointsMasks[42].Prop = BitUtils.IsBitSet(raw[48][l], 3);

            l = 1;
            LogicalPointsMasks[43].Prop = BitUtils.IsBitSet(raw[49][l], 0);
            LogicalPointsMasks[44].Prop = BitUtils.IsBitSet(raw[49][l], 1);
            LogicalPointsMasks[45].Prop = BitUtils.IsBitSet(raw[49][l], 2);
            LogicalPointsMasks[46].Prop = BitUtils.IsBitSet(raw[49][l], 3);
            LogicalPointsMasks[47].Prop = BitUtils.IsBitSet(raw[49][l], 4);
            LogicalPointsMasks[48].Prop = BitUtils.IsBitSet(raw[49][l], 5);

            l++;
            LogicalPointsMasks[49].Prop = BitUtils.IsBitSet(raw[49][l], 0);
            LogicalPointsMasks[50].Prop = BitUtils.IsBitSet(raw[49][l], 1);
            LogicalPointsMasks[51].Prop = BitUtils.IsBitSet(raw[49][l], 2);
            LogicalPointsMasks[52].Prop = BitUtils.IsBitSet(raw[49][l], 3);
            LogicalPointsMasks[53].Prop = BitUtils.IsBitSet(raw[49][l], 4);
            LogicalPointsMasks[54].Prop = BitUtils.IsBitSet(raw[49][l], 5);

            l++;
            LogicalPointsMasks[55].Prop = BitUtils.IsBitSet(raw[49][l], 0);
            LogicalPointsMasks[56].Prop = BitUtils.IsBitSet(raw[49][l], 1);
            LogicalPointsMasks[57].Prop = BitUtils.IsBitSet(raw[49][l], 2);
            LogicalPointsMasks[58].Prop = BitUtils.IsBitSet(raw[49][l], 3);
            LogicalPointsMasks[59].Prop = BitUtils.IsBitSet(raw[49][l], 4);
            LogicalPointsMasks[60].Prop = BitUtils.IsBitSet(raw[49][l], 5);

            l++;
            LogicalPointsMasks[61].Prop = BitUtils.IsBitSet(raw[49][l], 0);
            LogicalPointsMasks[62].Prop = BitUtils.IsBitSet(raw[49][l], 1);
            LogicalPointsMasks[63].Prop = BitUtils.IsBitSet(raw[49][l], 2);
            LogicalPointsMasks[64].Prop = BitUtils.IsBitSet(raw[49][l], 3);
            LogicalPointsMasks[65].Prop = BitUtils.IsBitSet(raw[49][l], 4);
            LogicalPointsMasks[66].Prop = BitUtils.IsBitSet(raw[49][l], 5);

            // Option i is bit i%8 of byte 1 + i/8 in frame 50, mirroring the write loop.
            for (int i = 0; i < 24; i++)
            {
                Options[i].Prop = BitUtils.IsBitSet(raw[50][1 + i / 8], i % 8);
            }

            for (int i = 0; i < 11; i++)
            {
                // Timers 0–10 come from frame 49 bytes 5–15, so each value is in the range 0–255.
                TimerSettings[i + 0].Prop = raw[49][5 + i];
            }

            for (int i = 0; i < 11; i++)
            {
                // Timers 11–21 come from frame 51 bytes 1–11.
                TimerSettings[i + 11].Prop = raw[51][i + 1];
            }

            for (int i = 0; i < 6; i++)
            {
                // Casting a byte to the enum does not validate it, so a byte with no named
                // PPZBUTTON value is kept as a raw number.
                PpzButtons[i].Prop = (PPZBUTTON)raw[48][10 + i];
            }

            // Byte 15 of frame 51, the same position Translate() writes.
            CntBlZow = raw[51][15];

            // The label is rebuilt from the last two frames with the same 16 and 1 arguments used
            // when writing it.
            this.Header = StandardLabelTranslator.Translate(raw[raw.Count - 2], raw[raw.Count - 1], 16, 1);
        }
    }
}
