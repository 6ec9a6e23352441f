/*
 * Builds IEC 103 request frames as byte arrays from a COMMAND_TYPE value and a device address.
 * Create checks the enum type, then passes the call to a private builder for each supported
 * command. Reset and event commands give three-byte frames: a start byte, a per-command byte and
 * the address. General interrogation and time sync give longer frames that begin with 0x68.
 */
using IxvoNix.Connect.Protocols.IEC103.Enums;
using System;
using System.Linq;

namespace IxvoNix.Connect.Protocols.IEC103
{
    public static class IEC103FrameFactory
    {
        /// <summary>
        /// Any enum that is not a COMMAND_TYPE throws ArgumentException before the dispatch. Only
        /// TIME_SYNC reads data.
        /// </summary>
        public static byte[] Create(byte[] data, byte deviceAddress, Enum commandType, byte commandNumber = 0, byte special = 0)
        {
            COMMAND_TYPE type;

            if (commandType is COMMAND_TYPE signalQuality)
                type = signalQuality;
            else
                throw new ArgumentException("Invalid input enum");

            switch (type)
            {
                case COMMAND_TYPE.RESET: return CreateReset(deviceAddress);
                case COMMAND_TYPE.TIME_SYNC: return CreateTimeSync(data, deviceAddress);
                case COMMAND_TYPE.EVENT_1_EVEN: return CreateEvent(deviceAddress, 0x5A);
                case COMMAND_TYPE.EVENT_1_ODD: return CreateEvent(deviceAddress, 0x7A);
                case COMMAND_TYPE.EVENT_2_EVEN: return CreateEvent(deviceAddress, 0x5B);
                case COMMAND_TYPE.EVENT_2_ODD: return CreateEvent(deviceAddress, 0x7B);
                case COMMAND_TYPE.GI_START: return CreateGIStart(deviceAddress);
                case COMMAND_TYPE.GI_STOP: throw new NotImplementedException();
                default:
                    throw new NotImplementedException();
            }
        }

        private static byte[] CreateGIStart(byte deviceAddress)
        {
            return new byte[] { 0x68, 0x09, 0x09, 0x68, 0x73, deviceAddress, 0x07, 0x81, 0x09, 0x01, 0xFF, 0x00, 0x03 };
        }

        private static byte[] CreateReset(byte address)
        {
            var output = new byte[] { 0x10, 0x47, address };
            return output;
        }

        /// <summary>
        /// Data must hold exactly 7 bytes. They go after the 12-byte fixed header, so the frame is
        /// 19 bytes long. A null data throws NullReferenceException at the Length check.
        /// </summary>
        private static byte[] CreateTimeSync(byte[] data, byte address)
        {
            if (data.Length != 7)
                throw new ArgumentException("Invalid data count");

            var frame = new byte[] { 0x68, 0x0F, 0x0F, 0x68, 0x53, address, 0x06, 0x81, 0x08, 0x01, 0xFF, 0x00 };
            return frame.Concat(data).ToArray();
        }

        /// <summary>
        /// The id comes from Create's EVENT cases. For example, EVENT_2_ODD to address 3 gives 10
        /// 7B 03.
        /// </summary>
        private static byte[] CreateEvent(byte address, byte id)
        {
            var output = new byte[] { 0x10, id, address };
            return output;
        }
    }
}
