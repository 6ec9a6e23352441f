/*
 * Holds one track's timing, calibration and flag settings as observable properties, and converts
 * them to and from the byte block exchanged with the field MIU. Translate(byte[]) decodes a block
 * by assigning each property through its setter, so every change raises a notification.
 * Translate() writes the same offsets into a new 22-byte buffer. [Parameter] declares ranges and
 * [Copy] marks properties, but the setters store any value. The two named constructors fill Masks
 * and Inversions with four false entries each.
 */
using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.Interfaces;
using System;
using System.Collections.Generic;
using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.ConcreteModels.SOLVATIX;

namespace IxvoNix.Core.ConcreteModels.MLG.ZSZ
{
    /// <summary>
    /// Representation of a physical track.
    /// </summary>
    public class Field : ObservableModel, IZEGTransable, ICopyable
    {
        /// <summary>
        /// One-based when set by Field(label, fieldNum), and zero otherwise until assigned.
        /// </summary>
        private int fieldNum;

        private string name;

        private string header;

        private ConfigurationObject parent;

        private ushort workTimeArea_1;

        private ushort workTimeArea_2;

        private byte calibrationT1;

        private byte calibrationT2;

        private ushort errorTime;

        private ushort delayDeadZone;

        private bool onebitReflection;

        private bool excitementBlockade;

        private bool actionInDeadZone;

        private int dataStream;

        /// <summary>
        /// Four entries each from the named constructors. The JSON constructor leaves both lists
        /// null until deserialization fills them.
        /// </summary>
        private List<PrimitiveTypeBindingHelper<bool>> masks;

        private List<PrimitiveTypeBindingHelper<bool>> inversions;

        /// <summary>
        /// Gets or sets field num.
        /// </summary>
        public int FieldNum
        {
            get
            {
                return fieldNum;
            }

            set
            {
                SetProperty(ref fieldNum, value, nameof(FieldNum));
            }
        }

        /// <summary>
        /// Gets or sets the name - used to differentiate downloaded fields from default fields.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                SetProperty(ref name, value, nameof(Name));
            }
        }

        public string Header
        {
            get
            {
                return header;
            }

            set
            {
                SetProperty(ref header, value, nameof(Header));
            }
        }

        /// <summary>
        /// No constructor here sets it, so it stays null until assigned.
        /// </summary>
        public ConfigurationObject Parent
        {
            get
            {
                return parent;
            }

            set
            {
                SetProperty(ref parent, value, nameof(Parent));
            }
        }

        /// <summary>
        /// The range 0..1000 is only declared. The setter accepts any ushort, and Translate can
        /// load values up to 65535.
        /// </summary>
        [Copy]
        [Parameter(0, 1000)]
        public ushort WorkTimeArea_1
        {
            get
            {
                return workTimeArea_1;
            }

            set
            {
                SetProperty(ref workTimeArea_1, value, nameof(WorkTimeArea_1));
            }
        }

        [Copy]
        [Parameter(0, 1000)]
        public ushort WorkTimeArea_2
        {
            get
            {
                return workTimeArea_2;
            }

            set
            {
                SetProperty(ref workTimeArea_2, value, nameof(WorkTimeArea_2));
            }
        }

        [Copy]
        [Parameter(byte.MinValue, byte.MaxValue)]
        public byte CalibrationT1
        {
            get
            {
                return calibrationT1;
            }

            set
            {
                SetProperty(ref calibrationT1, value, nameof(CalibrationT1));
            }
        }

        [Copy]
        [Parameter(byte.MinValue, byte.MaxValue)]
        public byte CalibrationT2
        {
            get
            {
                return calibrationT2;
            }

            set
            {
                SetProperty(ref calibrationT2, value, nameof(CalibrationT2));
            }
        }

        /// <summary>
        /// Declared range is 0..250, yet both Translate methods carry it as a full two-byte field.
        /// </summary>
        [Copy]
        [Parameter(0, 250)]
        public ushort ErrorTime
        {
            get
            {
                return errorTime;
            }

            set
            {
                SetProperty(ref errorTime, value, nameof(ErrorTime));
            }
        }

        [Copy]
        [Parameter(0, 250)]
        public ushort DelayDeadZone
        {
            get
            {
                return delayDeadZone;
            }

            set
            {
                SetProperty(ref delayDeadZone, value);
            }
        }

        [Copy]
        [Parameter(0, 2000)]
        public bool OnebitReflection
        {
            get
            {
                return onebitReflection;
            }

            set
            {
                SetProperty(ref onebitReflection, value, nameof(OnebitReflection));
            }
        }

        [Copy]
        [Parameter(false, true)]
        public bool ExcitementBlockade
        {
            get
            {
                return excitementBlockade;
            }

            set
            {
                SetProperty(ref excitementBlockade, value, nameof(ExcitementBlockade));
            }
        }

        [Copy]
        [Parameter(false, true)]
        public bool ActionInDeadZone
        {
            get
            {
                return actionInDeadZone;
            }

            set
            {
                SetProperty(ref actionInDeadZone, value, nameof(ActionInDeadZone));
            }
        }

        /// <summary>
        /// Not marked Copy, and neither Translate method reads or writes it.
        /// </summary>
        [Parameter(byte.MinValue, byte.MaxValue)]
        public int DataStream
        {
            get
            {
                return dataStream;
            }

            set
            {
                SetProperty(ref dataStream, value, nameof(DataStream));
            }
        }

        [Copy]
        public List<PrimitiveTypeBindingHelper<bool>> Masks
        {
            get
            {
                return masks;
            }

            set
            {
                SetProperty(ref masks, value, nameof(Masks));
            }
        }

        [Copy]
        public List<PrimitiveTypeBindingHelper<bool>> Inversions
        {
            get
            {
                return inversions;
            }

            set
            {
                SetProperty(ref inversions, value, nameof(Inversions));
            }
        }

        /// <summary>
        /// Used for deserialization. FieldNum, Name and both lists keep their defaults until the
        /// serializer sets them.
        /// </summary>
        [JsonConstructor]
        public Field() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Field"/> class.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="fieldNum">The field number.</param>
        public Field(string label, int fieldNum)
        {
            // Turns a zero-based index into the one-based field number, so index 0 gives field 1.
            this.FieldNum = fieldNum + 1;
            this.Name = label;
            Masks = new List<PrimitiveTypeBindingHelper<bool>>();
            Inversions = new List<PrimitiveTypeBindingHelper<bool>>();

            // Four entries per list, all starting false.
            for (int i = 0; i < 4; i++)
            {
                Masks.Add(new PrimitiveTypeBindingHelper<bool>(false));
                Inversions.Add(new PrimitiveTypeBindingHelper<bool>(false));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Field"/> class.
        /// </summary>
        /// <param name="_fieldName">Name of the field.</param>
        public Field(string _fieldName)
        {
            // Unlike the other named constructor, this one leaves FieldNum at 0.
            Name = _fieldName;
            Masks = new List<PrimitiveTypeBindingHelper<bool>>();
            Inversions = new List<PrimitiveTypeBindingHelper<bool>>();

            for (int i = 0; i < 4; i++)
            {
                Masks.Add(new PrimitiveTypeBindingHelper<bool>(false));
                Inversions.Add(new PrimitiveTypeBindingHelper<bool>(false));
            }
        }

        /// <summary>
        /// Translates binary field description into representation.
        /// </summary>
        /// <param name="rawData">The raw data - comming from translation function.</param>
        /// <exception cref="ArgumentNullException">rawData</exception>
        /// <exception cref="ArgumentOutOfRangeException">Array size less then 9 - rawData</exception>
        public void Translate(byte[] rawData)
        {
            // A null block is rejected before any property changes.
            if (rawData == null)
            {
                throw new ArgumentNullException(nameof(rawData));
            }

            if (rawData.Length < 10)
            {
                throw new ArgumentOutOfRangeException("Array size less then 9");
            }

            // Byte 0 is not read. Bytes 1-2, 3-4, 5-6 and 7-8 hold WorkTimeArea_1, WorkTimeArea_2,
            // ErrorTime and DelayDeadZone. BitConverter follows machine byte order, so on a
            // little-endian host 0xE8 then 0x03 gives 1000.
            WorkTimeArea_1 = BitConverter.ToUInt16(new byte[2] { rawData[1], rawData[2] }, 0);
            WorkTimeArea_2 = BitConverter.ToUInt16(new byte[2] { rawData[3], rawData[4] }, 0);
            ErrorTime = BitConverter.ToUInt16(new byte[2] { rawData[5], rawData[6] }, 0);
            DelayDeadZone = BitConverter.ToUInt16(new byte[2] { rawData[7], rawData[8] }, 0);
            // Byte 9 carries three flags: bit 0 ExcitementBlockade, bit 1 ActionInDeadZone and bit
            // 2 OnebitReflection. Its other bits are ignored.
            ExcitementBlockade = BitUtils.IsBitSet(rawData[9], 0);
            ActionInDeadZone = BitUtils.IsBitSet(rawData[9], 1);
            OnebitReflection = BitUtils.IsBitSet(rawData[9], 2);
            // The calibration bytes sit at offsets 15 and 16, and bytes 10 to 14 are skipped.
            CalibrationT1 = rawData[15];
            CalibrationT2 = rawData[16];
        }

        /// <summary>
        /// Translates the object representation into raw data.
        /// </summary>
        /// <returns>Array of bytes sent directly into field MIU</returns>
        public byte[] Translate()
        {
            // All 22 bytes start at zero. Only offsets 1-9, 15 and 16 are written, so bytes 0,
            // 10-14 and 17-21 go out as zero.
            byte[] outputBuffer = new byte[22];

            // GetBytes uses the same machine byte order as the decoder, so a round trip keeps each
            // value. On a little-endian host, 1000 is written as 0xE8, 0x03.
            byte[] array = BitConverter.GetBytes(WorkTimeArea_1);
            outputBuffer[1] = array[0];
            outputBuffer[2] = array[1];
            array = BitConverter.GetBytes(WorkTimeArea_2);
            outputBuffer[3] = array[0];
            outputBuffer[4] = array[1];
            array = BitConverter.GetBytes(ErrorTime);
            outputBuffer[5] = array[0];
            outputBuffer[6] = array[1];
            array = BitConverter.GetBytes(DelayDeadZone);
            outputBuffer[7] = array[0];
            outputBuffer[8] = array[1];

            // Each flag's value goes to the same bit of byte 9 that Translate(byte[]) reads.
            BitUtils.ToggleBit(ref outputBuffer[9], 0, ExcitementBlockade);
            BitUtils.ToggleBit(ref outputBuffer[9], 1, ActionInDeadZone);
            BitUtils.ToggleBit(ref outputBuffer[9], 2, OnebitReflection);

            outputBuffer[15] = CalibrationT1;
            outputBuffer[16] = CalibrationT2;

            return outputBuffer;
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        [Copy]
        public Type Type => typeof(Field);

        /// <summary>
        /// Gets the type of the parent.
        /// </summary>
        [Copy]
        public Type ParentType => typeof(ZSZ_MLG);
    }
}
