using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.PSN_3D
{
    /// <summary>
    /// Values are device codes rather than rates; each faster rate sets one more high bit, from
    /// 0x40 up to 0xFF.
    /// </summary>
    public enum PSNBitrate : int
    {
        [Description("1200")]
        B1200 = 0x40,
        [Description("2400")]
        B2400 = 0xA0,
        [Description("4800")]
        B4800 = 0xD0,
        [Description("9600")]
        B9600 = 0xE8,
        [Description("14400")]
        B14400 = 0xF0,
        [Description("19200")]
        B19200 = 0xF4,
        [Description("38400")]
        B38400 = 0xFA,
        [Description("57600")]
        B57600 = 0xFC,
        [Description("115200")]
        B115200 = 0xFE,
        [Description("230400")]
        B230400 = 0xFF
    }
}
