/*
 * Holds what IECFrameParser.Parse extracts from one frame: its shape, type, function code and
 * direction, plus the payload and the frame as received.
 */
using IxvoNix.Connect.Protocols.IEC103.Enums;

namespace IxvoNix.Connect.Protocols.IEC103.Parser
{
    public class IECFrameInfo
    {
        public bool          IsFixedSize  { get; set; }
        public FRAME_TYPE    FrameType    { get; set; }
        public FUNCTION_CODE FunctionCode { get; set; }
        public bool          IsSlave      { get; set; }
        public byte[]        ActualData   { get; set; }
        public byte[]        RawData      { get; set; }
    }
}
