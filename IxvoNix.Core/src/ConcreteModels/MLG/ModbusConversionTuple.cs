/*
 * Holds one Modbus conversion entry whose Fun, Inf and Type are fixed at construction. Its
 * register, bit multiplier, address and float flag stay editable and raise change notifications
 * through SetProperty. The float flag has a value only for measurement entries.
 */
using IxvoNix.Core.ConcreteModels.Enums;
using System.Diagnostics;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    public class ModbusConversionTuple : ObservableModel
    {
        private ushort register;

        private byte bitMult;

        private byte address;

        private bool? isFloat;

        public ushort Register
        {
            get
            {
                return register;
            }

            set
            {
                SetProperty(ref register, value);
            }
        }

        public byte BitMult
        {
            get
            {
                return bitMult;
            }

            set
            {
                SetProperty(ref bitMult, value);
            }
        }

        public byte Address
        {
            get
            {
                return address;
            }

            set
            {
                SetProperty(ref address, value);
            }
        }

        public bool? IsFloat
        {
            get
            {
                // Debug-only check that a non-null flag belongs to a Measurement entry. The
                // constructor leaves it null for Static entries.
                Debug.Assert(!isFloat.HasValue || (isFloat.HasValue && Type == ModbusConversionType.Measurement));

                return isFloat;
            }

            set
            {
                SetProperty(ref isFloat, value);
            }
        }

        /// <summary>
        /// Fun, Inf and Type have no setters and are set only by the constructor.
        /// </summary>
        public int Fun { get; }

        public int Inf { get; }

        public ModbusConversionType Type { get; }

        public ModbusConversionTuple(int fun, int inf,  ModbusConversionType type = ModbusConversionType.Static)
        {
            this.Fun = fun;
            this.Inf = inf;
            this.Type = type;

            // Measurement entries start with IsFloat false rather than null, and Static entries
            // keep null.
            if (type == ModbusConversionType.Measurement)
            {
                IsFloat = false;
            }
        }
    }
}
