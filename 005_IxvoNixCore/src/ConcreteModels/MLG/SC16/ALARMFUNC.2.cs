using System;

namespace IxvoNix.Core.ConcreteModels.MLG.SC16
{
    /// <summary>
    /// One flag bit per function, F1 at bit 0 through F6 at bit 5.
    /// </summary>
    public enum ALARMFUNC : Int32
    {
        NONE = 0x00 << 0x00,
        F1 = 0x01 << 0x00,
        F2 = 0x01 << 0x01,
        F3 = 0x01 << 0x02,
        F4 = 0x01 << 0x03,
        F5 = 0x01 << 0x04,
        F6 = 0x01 << 0x05,
    }
}
