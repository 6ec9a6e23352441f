/*
 * IEC 103 frame type codes, each set explicitly. The sequence skips 0x07 and 0x09, so those
 * numbers convert to unnamed values.
 */
namespace IxvoNix.Connect.Protocols.IEC103.Enums
{
    public enum FRAME_TYPE
    {
        None = 0,
        TimeTaggedMessage = 0x01,
        TimeTaggedMessageWithRelativeTime = 0x02,
        MeasurandsI = 0x03,
        TimeTaggedMeasurandsWithRelativeTime = 0x04,
        IdetificationMessage = 0x05,
        TimeSynchronization = 0x06,
        TerminationOfGi = 0x08,
        GenericData = 0x0A,
        GenericIdentification = 0x0B,
    }
}
