/*
 * Lists the supported serial baud rates. Each member's value is the rate itself, and its
 * Description holds the same number as text.
 */
using System.ComponentModel;

namespace IxvoNix.Connect.Enums
{
    /// <summary>
    /// Because the value is the rate, a cast gives the baud directly; for example, (int)B115200 is
    /// 115200.
    /// </summary>
    public enum BITRATE
    {
        [Description("9600")]
        B9600 = 9600,
        [Description("14400")]
        B14400 = 14400, 
        [Description("19200")]
        B19200 = 19200,
        [Description("28800")]
        B28800 = 28800,
        [Description("38400")]
        B38400 = 38400,
        [Description("57600")]
        B57600 = 57600, 
        [Description("76800")]
        B76800 = 76800,
        [Description("115200")]
        B115200 = 115200,
        [Description("230400")]
        B230400 = 230400,
        [Description("460800")]
        B460800 = 460800,
        [Description("800000")]
        B800000 = 800000,
        [Description("921600")]
        B921600 = 921600,
    }
}
