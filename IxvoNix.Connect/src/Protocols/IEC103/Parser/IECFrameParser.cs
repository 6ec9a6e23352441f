/*
 * Classifies a complete received frame by its first byte and its length, and puts its type,
 * function code, direction and payload into an IECFrameInfo. A single 0xE5 byte, a five-byte frame
 * starting with 0x10 and any frame starting with the header byte each get their own field values.
 * Any other input gives null.
 */
using System.Linq;
using IxvoNix.Connect.Protocols.IEC103.Enums;

namespace IxvoNix.Connect.Protocols.IEC103.Parser
{
    public static class IECFrameParser
    {
        #region Constants

        private const int HEADER_CHAR = 0x68;

        #endregion

        /// <summary>
        /// Expects a non-null, non-empty array: an empty one passes the first check and then throws
        /// at frame[0].
        /// </summary>
        public static IECFrameInfo Parse(byte[] frame)
        {
            if (frame.Length == 1 && frame[0] == 0xE5)
            {
                return CreateInfoForShortAckFrame(frame);
            }
            // FunctionCode and IsSlave are both taken from the second byte through BitUtils, and
            // ActualData is the whole frame.
            if (frame[0] == 0x10 && frame.Length == 5)
            {
                return new IECFrameInfo
                       {
                           IsFixedSize = true,
                           FrameType   = FRAME_TYPE.None,
                           FunctionCode = (FUNCTION_CODE)Common.Library.BitUtils.TakeBits(frame[1], 0, 3),

                           //DIR - primary direction bit in CONTROL field of consequtive frames
                           IsSlave    = !Common.Library.BitUtils.IsBitSet(frame[1], 6),
                           ActualData = frame,
                           RawData    = frame,
                       };
            }
            if (frame[0] == HEADER_CHAR)
            {
                // For example, a length byte of 20 gives 12 data bytes, taken from index 12 onward.
                int userDataLen = frame[1];
                // With a length byte below 8, Take gets a negative count and ActualData is empty;
                // FunctionCode is always Ack here, and frame[6] must exist.
                return new IECFrameInfo
                       {
                           IsFixedSize  = false,
                           FrameType    = (FRAME_TYPE)frame[6],
                           FunctionCode = FUNCTION_CODE.Ack,
                           ActualData   = frame.Skip(12).Take(userDataLen - 8).ToArray(),
                           RawData      = frame,
                           IsSlave      = false,
                       };
            }
            return null;
        }

        private static IECFrameInfo CreateInfoForShortAckFrame(byte[] frame)
        {
            // A single-byte frame carries no fields, so fixed values are used, and IsFixedSize
            // stays at its default of false.
            return new IECFrameInfo
                   {
                       FrameType    = FRAME_TYPE.None,
                       FunctionCode = FUNCTION_CODE.Nack,
                       IsSlave      = true,
                       ActualData   = frame,
                       RawData      = frame,
                   };
        }
    }
}
