/*
 * Holds the settings of a measurement module and converts them to and from a list of byte frames,
 * with 15 tracks as child objects. Translate() writes the properties into a deep copy of Basis,
 * and Translate(raw) reads the same positions back after the base class has processed the frames.
 * Two modules of this type under one parent share these frames. The module's index among its
 * same-type siblings decides which half it uses: the low or high byte of the flag word, and the
 * first or second 12 bytes of each 24-byte float group. Initialize must run before GetTracks, or
 * Tracks stays null unless something else assigns it.
 */
using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;
using System;
using System.Collections.Generic;
using System.Linq;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;

namespace IxvoNix.Core.ConcreteModels.MAN
{
    /// <summary>
    /// A model of analog measurement module.
    /// </summary>
    public class CZAZNT_MAN_Model : CZAZNTModuleBase, IHasTracks
    {
        /// <summary>
        /// Initialize creates this many tracks, with addresses 1 through 15.
        /// </summary>
        private const int NUMBER_OF_TRACKS = 15;
        /// <summary>
        /// Added to every float offset for a module that is not first among its siblings. Each
        /// float group is 24 bytes, so the first module uses bytes 0–11 and the later one uses
        /// bytes 12–23.
        /// </summary>
        private const int FLOATS_SECOND_CHILD_OFFSET = 12;
        /// <summary>
        /// Added to every flag bit index for a module that is not first among its siblings, which
        /// moves its flags from bits 0–7 to bits 8–15 of the 16-bit word.
        /// </summary>
        private const int FLAGS_SECOND_CHILD_OFFSET = 8;

        private CONNECTION_LAYOUT connectionLayout = CONNECTION_LAYOUT.STAR;
        private ROTATION_DIRECTION rotationDirection = ROTATION_DIRECTION.ABC;
        private bool reverseCurrentDirection;
        private float phaseCurrentRange;
        private float idCurrentRange;
        private float transformerCurrentRange;
        private float phaseVoltageRange;
        private float idVoltageRange;
        private float transformerVoltageRange;
        private float secondaryCurrent;
        private float secondaryVoltage;
        private float primaryCurrent;
        private float primaryVoltage;
        private float primaryTransformerCurrent;
        private float secondaryTransformerCurrent;
        private float primaryTransformerVoltage;
        private float secondaryTransformerVoltage;
        private float primaryGroundingCurrent;
        private float secondaryGroundingCurrent;
        private float primaryGroundingVoltage;
        private float secondaryGroundingVoltage;
        private bool checkNoSwitchOperationTimeThreshold;
        private bool checkPKWCounterThreshold;

        public CONNECTION_LAYOUT ConnectionLayout { get => connectionLayout; set => SetProperty(ref connectionLayout, value); }

        public ROTATION_DIRECTION RotationDirection { get => rotationDirection; set => SetProperty(ref rotationDirection, value); }

        public bool ReverseCurrentDirection { get => reverseCurrentDirection; set => SetProperty(ref reverseCurrentDirection, value); }

        public float PhaseCurrentRange { get => phaseCurrentRange; set => SetProperty(ref phaseCurrentRange, value); }

        public float IdCurrentRange { get => idCurrentRange; set => SetProperty(ref idCurrentRange, value); }

        public float TransformerCurrentRange { get => transformerCurrentRange; set => SetProperty(ref transformerCurrentRange, value); }

        public float PhaseVoltageRange { get => phaseVoltageRange; set => SetProperty(ref phaseVoltageRange, value); }

        public float IdVoltageRange { get => idVoltageRange; set => SetProperty(ref idVoltageRange, value); }

        public float TransformerVoltageRange { get => transformerVoltageRange; set => SetProperty(ref transformerVoltageRange, value); }

        public float SecondaryCurrent { get => secondaryCurrent; set => SetProperty(ref secondaryCurrent, value); }

        public float SecondaryVoltage { get => secondaryVoltage; set => SetProperty(ref secondaryVoltage, value); }

        public float PrimaryCurrent { get => primaryCurrent; set => SetProperty(ref primaryCurrent, value); }

        public float PrimaryVoltage { get => primaryVoltage; set => SetProperty(ref primaryVoltage, value); }

        public float PrimaryTransformerCurrent { get => primaryTransformerCurrent; set => SetProperty(ref primaryTransformerCurrent, value); }

        public float SecondaryTransformerCurrent { get => secondaryTransformerCurrent; set => SetProperty(ref secondaryTransformerCurrent, value); }

        public float PrimaryTransformerVoltage { get => primaryTransformerVoltage; set => SetProperty(ref primaryTransformerVoltage, value); }

        public float SecondaryTransformerVoltage { get => secondaryTransformerVoltage; set => SetProperty(ref secondaryTransformerVoltage, value); }

        public float PrimaryGroundingCurrent { get => primaryGroundingCurrent; set => SetProperty(ref primaryGroundingCurrent, value); }

        public float SecondaryGroundingCurrent { get => secondaryGroundingCurrent; set => SetProperty(ref secondaryGroundingCurrent, value); }

        public float PrimaryGroundingVoltage { get => primaryGroundingVoltage; set => SetProperty(ref primaryGroundingVoltage, value); }

        public float SecondaryGroundingVoltage { get => secondaryGroundingVoltage; set => SetProperty(ref secondaryGroundingVoltage, value); }

        public bool CheckNoSwitchOperationTimeThreshold { get => checkNoSwitchOperationTimeThreshold; set => SetProperty(ref checkNoSwitchOperationTimeThreshold, value); }

        public bool CheckPKWCounterThreshold { get => checkPKWCounterThreshold; set => SetProperty(ref checkPKWCounterThreshold, value); }

        public Track[] Tracks { get; set; }

        /// <summary>
        /// Required by JsonConvert
        /// </summary>
        [JsonConstructor]
        private CZAZNT_MAN_Model() : base() { }

        /// <summary>
        /// The base constructor runs before the parent check, so the base class is already set up
        /// when the ArgumentException is thrown.
        /// </summary>
        public CZAZNT_MAN_Model(string _header, int _ID, ConfigurationObject _parent = null) : base(_header, _ID, _parent)
        {
            // Construction with a parent for which IsModbusDevice is false is rejected. A null
            // parent is accepted.
            if (_parent != null && !_parent.IsModbusDevice)
                throw new ArgumentException("MAC module is available only for modbus devices");
        }

        /// <summary>
        /// Each call replaces the header and builds a new Tracks array, so any earlier track
        /// settings are dropped. Track i gets the name "Tor i" and the byte address i.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Header = "Moduł pomiarów analogowych";
            Tracks = Enumerable.Range(1, NUMBER_OF_TRACKS).Select(i => new Track(this, $"Tor {i}", (byte)i)).ToArray();
        }

        /// <summary>
        /// Builds the outgoing frames from Basis without changing it. The flag word is written
        /// first, then the floats into a flat 144-byte buffer, and that buffer is then split back
        /// across the frames.
        /// </summary>
        public override List<byte[]> Translate()
        {
            //Buffer
            var result = Cloner.DeepClone(Basis);

            //Check, if this is not the first module of this type in the parent
            bool isIkardOnlyModel = Parent?.FindChildrenOfType<CZAZNT_MAN_Model>().IndexOf(this) > 0;

            //Flags translation
            int dataShift = isIkardOnlyModel ? FLAGS_SECOND_CHILD_OFFSET : 0;
            // The flag word is read from the frame instead of starting at zero, so bits this
            // module does not write keep their values. This includes bit dataShift+5 and the other
            // module's byte.
            var flags = result[0].ToUInt16(3, Endianness.LittleEndian);
            flags.ToggleBit(dataShift, RotationDirection == ROTATION_DIRECTION.ACB);
            var connection = (int) ConnectionLayout;
            // The layout enum's bits are not stored in order. Bit 0 goes to flag bit dataShift+3,
            // bit 1 to dataShift+1, and bit 2 to dataShift+2. For example, an enum value of 5
            // (binary 101) sets dataShift+3 and dataShift+2 and clears dataShift+1.
            flags.ToggleBit(dataShift + 3, connection.IsBitSet(0));
            flags.ToggleBit(dataShift + 1, connection.IsBitSet(1));
            flags.ToggleBit(dataShift + 2, connection.IsBitSet(2));
            flags.ToggleBit(dataShift + 4, ReverseCurrentDirection);
            flags.ToggleBit(dataShift + 6, CheckNoSwitchOperationTimeThreshold);
            flags.ToggleBit(dataShift + 7, CheckPKWCounterThreshold);
            // The updated flag word is written back to the same offset of frame 0 that it was read
            // from.
            Translator.InsertUInt16(flags, result[0], 3, Endianness.LittleEndian);

            //Flatten payload
            var temp = result.SelectMany(x => x.GetActualData(1, 16)).Skip(8).Take(18 * 8).ToArray();

            //Insert values
            dataShift = isIkardOnlyModel ? FLOATS_SECOND_CHILD_OFFSET : 0;
            // Each quantity starts a 24-byte group: current ranges at 0, voltage ranges at 24,
            // then secondary currents, secondary voltages, primary currents and primary voltages
            // at 48, 72, 96 and 120. Within a group, the values sit at +0, +4 and +8, and
            // dataShift moves them by 12. For the second module, PrimaryGroundingVoltage lands at
            // 140–143, the last four bytes of the buffer.
            Translator.InsertFloat(PhaseCurrentRange, temp, dataShift,                  Endianness.BigEndian);
            Translator.InsertFloat(TransformerCurrentRange, temp, 4 + dataShift,        Endianness.BigEndian);
            Translator.InsertFloat(IdCurrentRange, temp, 8 + dataShift,                 Endianness.BigEndian);
            Translator.InsertFloat(PhaseVoltageRange, temp, 24 + dataShift,             Endianness.BigEndian);
            Translator.InsertFloat(TransformerVoltageRange, temp, 28 + dataShift,       Endianness.BigEndian);
            Translator.InsertFloat(IdVoltageRange, temp, 32 + dataShift,                Endianness.BigEndian);
            Translator.InsertFloat(SecondaryCurrent, temp, 48 + dataShift,              Endianness.BigEndian);
            Translator.InsertFloat(SecondaryTransformerCurrent, temp, 52 + dataShift,   Endianness.BigEndian);
            Translator.InsertFloat(SecondaryGroundingCurrent, temp, 56 + dataShift,     Endianness.BigEndian);
            Translator.InsertFloat(SecondaryVoltage, temp, 72 + dataShift,              Endianness.BigEndian);
            Translator.InsertFloat(SecondaryTransformerVoltage, temp, 76 + dataShift,   Endianness.BigEndian);
            Translator.InsertFloat(SecondaryGroundingVoltage, temp, 80 + dataShift,     Endianness.BigEndian);
            Translator.InsertFloat(PrimaryCurrent, temp, 96 + dataShift,                Endianness.BigEndian);
            Translator.InsertFloat(PrimaryTransformerCurrent, temp, 100 + dataShift,    Endianness.BigEndian);
            Translator.InsertFloat(PrimaryGroundingCurrent, temp, 104 + dataShift,      Endianness.BigEndian);
            Translator.InsertFloat(PrimaryVoltage, temp, 120 + dataShift,               Endianness.BigEndian);
            Translator.InsertFloat(PrimaryTransformerVoltage, temp, 124 + dataShift,    Endianness.BigEndian);
            Translator.InsertFloat(PrimaryGroundingVoltage, temp, 128 + dataShift,      Endianness.BigEndian);

            //Insert data into payload
            Array.Copy(temp.Take(8).ToArray(), 0, result[0], 9, 8);
            // After the first 8 bytes, the remaining 136 bytes go in 16-byte parts to frames 1
            // onward, starting at index 1. For example, buffer index 132 is 124 bytes into this
            // region, which is part 7 at remainder 12, so it lands in result[8] at index 13. Using
            // data.Length means a shorter final part copies only the bytes it has.
            ForEach.Indexed(temp.Skip(8).Split(16), (dataPart, i) =>
            {
                var data = dataPart.ToArray();
                Array.Copy(data, 0, result[i + 1], 1, data.Length);
            });
            return result;
        }

        /// <summary>
        /// Mirrors Translate(): base.Translate runs first, then the same flag bits and float
        /// offsets are read back into the properties. The index check therefore needs the same
        /// parent and sibling order that was used when writing.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);

            //Check, if this is not the first module of this type in the parent
            bool isIkardOnlyModel = Parent?.FindChildrenOfType<CZAZNT_MAN_Model>().IndexOf(this) > 0;

            //Flags translation
            int dataShift = isIkardOnlyModel ? FLAGS_SECOND_CHILD_OFFSET : 0;
            // The flag word is read from raw[0] at index 3. With dataShift 8, the high byte of the
            // word is used.
            var flags = raw[0].ToUInt16(3, Endianness.LittleEndian);
            RotationDirection = flags.IsBitSet(dataShift) ? ROTATION_DIRECTION.ACB : ROTATION_DIRECTION.ABC;
            // The enum value is rebuilt from scattered flag bits using the same mapping
            // Translate() uses. Flag bits dataShift+3, +1 and +2 become enum bits 0, 1 and 2. If
            // all three are clear, the result is the enum value 0.
            int connection = 0;
            connection.ToggleBit(0, flags.IsBitSet(dataShift + 3));
            connection.ToggleBit(1, flags.IsBitSet(dataShift + 1));
            connection.ToggleBit(2, flags.IsBitSet(dataShift + 2));
            ConnectionLayout = (CONNECTION_LAYOUT) connection;
            ReverseCurrentDirection = flags.IsBitSet(dataShift + 4);
            CheckNoSwitchOperationTimeThreshold = flags.IsBitSet(dataShift + 6);
            CheckPKWCounterThreshold = flags.IsBitSet(dataShift + 7);

            //Flatten payload
            var temp = raw.SelectMany(x => x.GetActualData(1, 16)).Skip(8).Take(18 * 8).ToArray();

            //Extract values
            dataShift = isIkardOnlyModel ? FLOATS_SECOND_CHILD_OFFSET : 0;
            // The offsets match Translate() exactly. Changing one side without the other would
            // make a write and a following read disagree.
            PhaseCurrentRange = temp.ToFloat(dataShift, Endianness.BigEndian);
            TransformerCurrentRange = temp.ToFloat(4 + dataShift, Endianness.BigEndian);
            IdCurrentRange = temp.ToFloat(8 + dataShift, Endianness.BigEndian);
            PhaseVoltageRange = temp.ToFloat(24 + dataShift, Endianness.BigEndian);
            TransformerVoltageRange = temp.ToFloat(28 + dataShift, Endianness.BigEndian);
            IdVoltageRange = temp.ToFloat(32 + dataShift, Endianness.BigEndian);
            SecondaryCurrent = temp.ToFloat(48 + dataShift, Endianness.BigEndian);
            SecondaryTransformerCurrent = temp.ToFloat(52 + dataShift, Endianness.BigEndian);
            SecondaryGroundingCurrent = temp.ToFloat(56 + dataShift, Endianness.BigEndian);
            SecondaryVoltage = temp.ToFloat(72 + dataShift, Endianness.BigEndian);
            SecondaryTransformerVoltage = temp.ToFloat(76 + dataShift, Endianness.BigEndian);
            SecondaryGroundingVoltage = temp.ToFloat(80 + dataShift, Endianness.BigEndian);
            PrimaryCurrent = temp.ToFloat(96 + dataShift, Endianness.BigEndian);
            PrimaryTransformerCurrent = temp.ToFloat(100 + dataShift, Endianness.BigEndian);
            PrimaryGroundingCurrent = temp.ToFloat(104 + dataShift, Endianness.BigEndian);
            PrimaryVoltage = temp.ToFloat(120 + dataShift, Endianness.BigEndian);
            PrimaryTransformerVoltage = temp.ToFloat(124 + dataShift, Endianness.BigEndian);
            PrimaryGroundingVoltage = temp.ToFloat(128 + dataShift, Endianness.BigEndian);
        }

        public int GetAddress()
        {
            return Address;
        }

        public List<TrackBase> GetTracks()
        {
            // If Tracks is null, Enumerable.Cast throws ArgumentNullException. The returned list
            // is new, but it contains the same Track instances.
            return Tracks.Cast<TrackBase>().ToList();
        }
    }
}
