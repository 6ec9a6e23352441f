/*
 * Decodes a generic safety module from a list of byte records and encodes it back. Translate(raw)
 * reads big-endian header words, 16 flag bits, the value behind NumberOfEnergizedPhases, the
 * profiles and Estimate from record 0. It reads 12 track/module byte pairs from records 1–2 and 12
 * big-endian floats from records 2–5, and Translate() writes the same positions. Both other
 * constructors chain to the parameterless one, which allocates the fixed-size lists that Clone and
 * both Translate methods index by position. Flag bits 0–2 mirror IsUserVisible, IsEnabled and
 * ActionType in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Common.Library;
using Common.Library.Attributes;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.Interfaces;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules
{
    public class GenericSafetyModule : SafetyModuleBase, IHasTrackBindings
    {
        private ushort estimate;
        public ushort Estimate
        {
            get => estimate;
            set => SetProperty(ref estimate, value);
        }

        private ushort numberOfEnergizedPhases;
        public ushort NumberOfEnergizedPhases
        {
            get => numberOfEnergizedPhases;
            set => SetProperty(ref numberOfEnergizedPhases, value);
        }

        private ushort profileOne;
        public ushort ProfileOne
        {
            get => profileOne;
            set => SetProperty(ref profileOne, value);
        }

        private ushort profileTwo;
        public ushort ProfileTwo
        {
            get => profileTwo;
            set => SetProperty(ref profileTwo, value);
        }

        /// <summary>
        /// Json.NET skips these lists, so a deserialized instance keeps the zeroed lists built by
        /// the parameterless constructor.
        /// </summary>
        private IReadOnlyList<PrimitiveTypeBindingHelper<float>> parametersValues;
        [JsonIgnore]
        public IReadOnlyList<PrimitiveTypeBindingHelper<float>> ParametersValues
        {
            get => parametersValues;
            set => SetProperty(ref parametersValues, value);
        }

        private IReadOnlyList<InputOutputBinding> trackBindings;
        [JsonIgnore]
        public IReadOnlyList<InputOutputBinding> TrackBindings
        {
            get => trackBindings;
            set => SetProperty(ref trackBindings, value);
        }
        private IReadOnlyList<PrimitiveTypeBindingHelper<bool>> safetyFlags;
        [JsonIgnore]
        public IReadOnlyList<PrimitiveTypeBindingHelper<bool>> SafetyFlags
        {
            get => safetyFlags;
            set => SetProperty(ref safetyFlags, value);
        }


        /// <summary>
        /// The int is cast to ushort; in the default unchecked context 65537 would become 1.
        /// </summary>
        public GenericSafetyModule(int id) : this()
        {
            Header = string.Empty;
            Ident = string.Empty;
            FunctionIdentificator = (ushort)id;
        }

        public GenericSafetyModule(SafetyModuleIdentificator moduleInfo) : this()
        {
            Header = moduleInfo.Description;
            Description = moduleInfo.LongDescription;
            Ident = moduleInfo.Name;
            FunctionIdentificator = (ushort)moduleInfo.Id;
        }

        /// <summary>
        /// The list sizes of 12, 12 and 16 must match the loop bounds in both Translate methods and
        /// the bit count of the flags word.
        /// </summary>
        [JsonConstructor]
        public GenericSafetyModule()
        {
            var prlist = new List<PrimitiveTypeBindingHelper<float>>();
            for (int i = 0; i < 12; i++)
            {
                prlist.Add(new PrimitiveTypeBindingHelper<float>());
            }
            ParametersValues = prlist.AsReadOnly();

            var trackList = new List<InputOutputBinding>();
            for (int i = 0; i < 12; i++)
            {
                trackList.Add(new InputOutputBinding());
            }
            TrackBindings = trackList.AsReadOnly();

            var safetyList = new List<PrimitiveTypeBindingHelper<bool>>();
            for (int i = 0; i < 16; i++)
            {
                safetyList.Add(new PrimitiveTypeBindingHelper<bool>());
            }
            SafetyFlags = safetyList.AsReadOnly();
        }

        /// <summary>
        /// The new instance gets its own helper lists from the parameterless constructor, and
        /// values are copied into them so the clone shares no binding objects with this one.
        /// </summary>
        public override object Clone()
        {
            var tmp = new GenericSafetyModule()
            {
                ModuleIdentificator = this.ModuleIdentificator,
                FunctionIdentificator = this.FunctionIdentificator,
                FunctionIndex = this.FunctionIndex,
                Description = this.Description,
                Header = this.Header,
                Ident = this.Ident,
                NumberOfEnergizedPhases = this.NumberOfEnergizedPhases,
                ProfileOne = this.ProfileOne,
                ProfileTwo = this.ProfileTwo,
                Estimate = this.Estimate,
                IsUserVisible = this.IsUserVisible,
                IsEnabled = this.IsEnabled,
                ActionType = this.ActionType
            };
            
            // Indexing tmp with this list's Count assumes both lists still have their constructor
            // sizes.
            for (int i = 0; i < this.ParametersValues.Count; i++)
            {
                tmp.ParametersValues[i].Prop = this.ParametersValues[i].Prop;
            }
            for (int i = 0; i < this.TrackBindings.Count; i++)
            {
                tmp.TrackBindings[i].Track = this.TrackBindings[i].Track;
                tmp.TrackBindings[i].Module = this.TrackBindings[i].Module;
            }
            for (int i = 0; i < this.SafetyFlags.Count; i++)
            {
                tmp.SafetyFlags[i].Prop = this.SafetyFlags[i].Prop;
            }

            return tmp;
        }

        /// <summary>
        /// raw[0] is the header record, raw[1..2] hold track pairs and raw[2..5] hold parameter
        /// floats. Header fields are big-endian words, like those of every other module.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);
            // Header fields sit at record 0 offsets 1, 3, 5, 7 (flags), 9 (estimate), 11 (phases
            // word), 13 and 15 (profiles).
            ModuleIdentificator = Translator.ToUInt16(raw[0], 1, Endianness.BigEndian);
            FunctionIdentificator = Translator.ToUInt16(raw[0], 3, Endianness.BigEndian);
            // If no info is found, Header, Ident and Description all become null.
            var info = GetInfo((int)FunctionIdentificator);
            Header = info?.Description;
            Ident = info?.Name;
            Description = info?.LongDescription;
            FunctionIndex = Translator.ToUInt16(raw[0], 5, Endianness.BigEndian);
            // The stored word minus one is clamped to 0–64. For example, 5 gives 4, both 0 and 1
            // give 0, and 70 gives 64.
            Estimate = Convert.ToUInt16(MathUtils.LimitToRange(Translator.ToUInt16(raw[0], 9, Endianness.BigEndian) - 1, 0, 64));
            // The count is the low byte, at offset 12, of the word that Translate writes at
            // offset 11.
            NumberOfEnergizedPhases = raw[0][12];
            ProfileOne = Translator.ToUInt16(raw[0], 13, Endianness.BigEndian);
            ProfileTwo = Translator.ToUInt16(raw[0], 15, Endianness.BigEndian);
            // ushort subtraction wraps, so a stored 0 becomes 65535, and Translate() adding 1
            // writes it back as 0.
            ProfileOne -= 1;
            ProfileTwo -= 1;
            // Bit i of the flags word goes to SafetyFlags[i]. For example, 0x0005 sets flags 0 and
            // 2.
            var flags = Translator.ToUInt16(raw[0], 7, Endianness.BigEndian);
            for (int i = 0; i < 16; ++i)
            {
                this.SafetyFlags[i].Prop = Convert.ToBoolean(flags >> i & 1);
            }

            IsUserVisible = SafetyFlags[0].Prop;
            IsEnabled = SafetyFlags[1].Prop;
            ActionType = SafetyFlags[2].Prop ? (ushort)1 : (ushort)0;

            // per 2 (because track number is on even indexes and module's are on odd). 
            // (e == 16 ? 16 : e % 16) - this number is aquired from the second multiplier (+1 or +2 to skip ending of sescond bucket which is always 0)
            // Example could be: 0 = 1, 1 = 2, 2 = 1, 3 = 2 etc
            for (int i = 0; i < TrackBindings.Count * 2; i += 2)
            {
                // i runs 0,2,…,22. Pairs 0–8 land in record 1 at offsets 1–18 (i=16 gives offsets
                // 17,18). Pairs 9–11 land in record 2 at offsets 3–8 (i=18 gives 18%16+1=3).
                TrackBindings[i / 2].Track = raw[1 + (i > 16 ? 1 : 0)][(i == 16 ? 16 : i % 16) + 1];
                TrackBindings[i / 2].Module = raw[1 + (i > 16 ? 1 : 0)][(i == 16 ? 16 : i % 16) + 2];
            }

            for (int i = 9; i < 57; i += 4)
            {
                // i runs 9,13,…,53 for parameters 0–11. For example, i=9 reads record 2 offset 9,
                // i=17 reads record 3 offset 1, and i=53 reads record 5 offset 5.
                ParametersValues[(i - 9) / 4].Prop = Translator.ToFloat(raw[2 + i / 16], i % 16, Endianness.BigEndian);
            }
        }

        public override List<byte[]> Translate()
        {
            // Bytes this method does not write keep whatever the deep-cloned basis or the new
            // basis held.
            List<byte[]> buf = (Basis is null) ? CreateNewBasis() : this.Basis.DeepClone();

            Translator.InsertUInt16(ModuleIdentificator, buf[0], 1, Endianness.BigEndian);
            Translator.InsertUInt16(FunctionIdentificator, buf[0], 3, Endianness.BigEndian);
            Translator.InsertUInt16(FunctionIndex, buf[0], 5, Endianness.BigEndian);

            // Adding 1 undoes the minus one applied on reading, so Estimate 4 is stored as 5.
            Translator.InsertUInt16((ushort)(Estimate + 1), buf[0], 9, Endianness.BigEndian);
            Translator.InsertUInt16(NumberOfEnergizedPhases, buf[0], 11, Endianness.BigEndian);

            Translator.InsertUInt16((ushort)(ProfileOne + 1), buf[0], 13, Endianness.BigEndian);
            Translator.InsertUInt16((ushort)(ProfileTwo + 1), buf[0], 15, Endianness.BigEndian);

            // These properties overwrite flags 0–2 before packing, so they take precedence over
            // edits made directly to those SafetyFlags entries.
            SafetyFlags[0].Prop = IsUserVisible;
            SafetyFlags[1].Prop = IsEnabled;
            SafetyFlags[2].Prop = ActionType > 0;

            // The existing word is read back, then each of its 16 bits is passed to ToggleBit with
            // the matching flag before the word is written back at offset 7.
            var flags = Translator.ToUInt16(buf[0], 7, Endianness.BigEndian);
            for (int i = 0; i < 16; ++i)
                BitUtils.ToggleBit(ref flags, i, SafetyFlags[i].Prop);
            Translator.InsertUInt16(flags, buf[0], 7, Endianness.BigEndian);

            for (int i = 0; i < TrackBindings.Count * 2; i += 2)
            {
                // The same record and offset arithmetic as the reading loop is used, so a read
                // followed by a write keeps each pair in place.
                buf[1 + (i > 16 ? 1 : 0)][(i == 16 ? 16 : i % 16) + 1] = TrackBindings[i / 2].Track;
                buf[1 + (i > 16 ? 1 : 0)][(i == 16 ? 16 : i % 16) + 2] = TrackBindings[i / 2].Module;
            }

            for (int i = 9; i < 57; i += 4)
            {
                // Positions mirror the reading loop, so each parameter returns to the offset it
                // was read from.
                Translator.InsertFloat(ParametersValues[(i - 9) / 4].Prop, buf[2 + i / 16], i % 16, Endianness.BigEndian);
            }

            return buf;
        }
    }
}
