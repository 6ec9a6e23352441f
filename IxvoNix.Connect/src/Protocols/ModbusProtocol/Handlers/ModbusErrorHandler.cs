/*
 * Detects Modbus exception responses and turns them into a ModbusException whose message names the
 * failure and appends a hex dump of the frame. Any other response goes on to the next handler. The
 * function code is read at offset 7 for TCP and offset 1 otherwise, and the exception code is the
 * byte after it. Exception code 0x01 gives one shared message for every function. Other codes are
 * translated by a helper chosen from the returned function code.
 */
using System;

namespace IxvoNix.Connect.Protocols.ModbusProtocol.Handlers
{
    internal class ModbusErrorHandler : FrameHandler
    {
        private MODBUS_TYPE _type;
        public ModbusErrorHandler(MODBUS_TYPE type)
        {
            this._type = type;
        }

        public override void Handle(byte[] data)
        {
            // Any type other than TCP uses the RTU offset. The frame must hold at least index + 2
            // bytes, or the array reads below throw IndexOutOfRangeException.
            int index = this._type == MODBUS_TYPE.TCP ? 7 : 1;
            byte modbusFunctionCode = data[index];
            byte exceptionCode = data[index + 1];
            string exceptionMessage = "";

            // Only values strictly above 0x80 count as errors, so a function code of exactly 0x80
            // is passed on.
            if (modbusFunctionCode > 0x80)
            {
                if (exceptionCode == 0x01)
                {
                    exceptionMessage = "Function not supported";
                    throw new ModbusException(exceptionMessage + "(" + BitConverter.ToString(data) + ")", true, exceptionCode);
                }

                // Each case is a request function code with 0x80 added: 0x03 becomes 0x83, 0x10
                // becomes 0x90 and 0x17 becomes 0x97. These match the codes named in each helper's
                // default message.
                switch (modbusFunctionCode)
                {
                    case 0x83:
                        exceptionMessage = this.ReadHoldingRegistersError(exceptionCode);
                        break;
                    case 0x90:
                        exceptionMessage = this.WriteMultipleRegistersError(exceptionCode);
                        break;
                    case 0x97:
                        exceptionMessage = this.ReadWriteMultipleRegistersError(exceptionCode);
                        break;
                    default:
                        exceptionMessage = "Unhandled exception code";
                        break;
                }

                throw new ModbusException(exceptionMessage + "(" + BitConverter.ToString(data) + ")", true, exceptionCode);
            }

            this.Next?.Handle(data);
        }

        /// <summary>
        /// The default message prints the code in decimal through string concatenation, e.g. 0x0B
        /// appears as 11.
        /// </summary>
        private string ReadHoldingRegistersError(byte ExceptionCode)
        {
            switch(ExceptionCode)
            {
                case 0x02:
                    return "Starting address or last requested address inaccessible";
                case 0x03:
                    return "Quantity of registers to read out of range";
                case 0x04:
                    return "Registers read failed";
                case 0x06:
                    return "Slave device busy";
                default:
                    return "Unhandled 0x03 function exception code: " + ExceptionCode;
            }
        }

        private string WriteMultipleRegistersError(byte ExceptionCode)
        {
            switch (ExceptionCode)
            {
                case 0x02:
                    return "Starting address or last requested address inaccessible";
                case 0x03:
                    return "Quantity of registers to write out of range or invalid input bytes count";
                case 0x04:
                    return "Registers write failed";
                case 0x06:
                    return "Slave device busy";
                default:
                    return "Unhandled 0x10 function exception code: " + ExceptionCode;
            }
        }

        private string ReadWriteMultipleRegistersError(byte ExceptionCode)
        {
            switch (ExceptionCode)
            {
                case 0x02:
                    return "Requested adresses inaccessible";
                case 0x03:
                    return "Quantity of registers to read or write out of range or invalid input bytes count";
                case 0x04:
                    return "Registers read/write failed";
                case 0x06:
                    return "Slave device busy";
                default:
                    return "Unhandled 0x17 function exception code: " + ExceptionCode;
            }
        }
    }
}
