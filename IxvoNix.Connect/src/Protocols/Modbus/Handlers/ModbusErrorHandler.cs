/*
 * Turns a Modbus exception reply into a ModbusException and passes any other frame on. It runs
 * after the leading zeros are stripped, so data[2] holds the function code and data[3] the
 * exception code, and a function byte above 0x80 marks an exception reply. Exception code 0x01
 * gets one message for every function; other codes are worded by a helper for functions 0x03, 0x10
 * and 0x17, and any other function is reported as unhandled.
 */
namespace IxvoNix.Connect.Protocols.Modbus.Handlers
{
    internal class ModbusErrorHandler : FrameHandler
    {
        public override void Handle(byte[] data)
        {
            // These indices need at least four bytes: length, device address, function code,
            // exception code.
            byte addr = data[2];
            byte except = data[3];

            
            // The test is strictly greater, so a function byte of exactly 0x80 is passed on as a
            // normal reply.
            if (addr > 0x80)
            {
                string exception;
                if (except == 0x01)
                {
                    exception = "Function not supported";
                }
                else
                {
                    switch (addr)
                    {
                        #region ReadHoldingRegisters error code (0x03)

                        case 0x80 + 3:
                            exception = ReadHoldingRegistersError(except);
                            break;

                        #endregion

                        #region WriteHoldingRegisters error code (0x10)

                        case 0x80 + 16:
                            exception = WriteMultipleRegistersError(except);
                            break;

                        #endregion

                        #region ReadWriteMultipleRegisters error code (0x17)

                        case 0x80 + 23:
                            exception = ReadWriteMultipleRegistersError(except);
                            break;

                        #endregion

                        default:
                            exception = "Unhandled exception code";
                            break;
                    }
                }
                // Both raw codes are appended in hex with no space, so 03 01 83 02 throws
                // "Starting address or last requested address inaccessible(83-02)".
                throw new ModbusException(exception + $"({addr.ToString("X2")}-{except.ToString("X2")})");
            }
            else
            {
                next?.Handle(data);
            }
        }

        private string ReadHoldingRegistersError(byte ExceptionCode)
        {
            switch (ExceptionCode)
            {
                case 0x02:
                    return "Starting address or last requested address inaccessible";

                case 0x03:
                    return "Quantity of registers to read out of range";

                case 0x04:
                    return "Registers read failed";

                default:
                    // The helper default messages print the exception code in decimal, so 0x0A
                    // appears as 10.
                    return $"Unhandled 0x03 function exception code: {ExceptionCode}";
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

                default:
                    return $"Unhandled 0x10 function exception code: {ExceptionCode}";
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

                default:
                    return $"Unhandled 0x17 function exception code: {ExceptionCode}";
            }
        }
    }
}
