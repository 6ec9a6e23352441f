/*
 * Button flags as single bits starting at bit 1, so bit 0 is never used: AC is 2, BD is 4 and FH
 * is 64.
 */
using System;

namespace IxvoNix.Core.ConcreteModels.MLG.Concrete
{
    public enum PPZBUTTON : Int32
    {
        NONE = 0x00 << 0x00,
        AC      = 0x01 << 0x01,
        BD      = 0x01 << 0x02,
        SEK1    = 0x01 << 0x03,
        SEK2    = 0x01 << 0x04,
        EG      = 0x01 << 0x05,
        FH      = 0x01 << 0x06,
    }
}
