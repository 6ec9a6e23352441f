/*
 * Holds named CRC-16 parameter sets as public static fields of an internal class, so only code in
 * this assembly reaches them. Each entry gives the polynomial, the initial register value, the
 * value XORed into the result, and whether input bytes and the result are reflected. Crc16's
 * static constructor picks the MODBUS entry, while Crc16Reflected accepts any model passed to it.
 */
namespace Common.Library.Calculations.Crc16
{
    class Crc16Database
    {
        public static Crc16Model CRC16_CCIT_ZERO = new Crc16Model(0x1021, 0x0000, 0x0000, false, false);
        public static Crc16Model CRC16_ARC = new Crc16Model(0x8005, 0x0000, 0x0000, true, true);
        public static Crc16Model CRC16_AUG_CCITT = new Crc16Model(0x1021, 0x1D0F, 0x0000, false, false);
        public static Crc16Model CRC16_BUYPASS = new Crc16Model(0x8005, 0x0000, 0x0000, false, false);
        public static Crc16Model CRC16_CCITT_FALSE = new Crc16Model(0x1021, 0xFFFF, 0x0000, false, false);
        public static Crc16Model CRC16_CDMA2000 = new Crc16Model(0xC867, 0xFFFF, 0x0000, false, false);
        public static Crc16Model CRC16_DDS_110 = new Crc16Model(0x8005, 0x800D, 0x0000, false, false);
        /// <summary>
        /// DECT_R and DECT_X differ only in the final XOR value, 0x0001 against 0x0000.
        /// </summary>
        public static Crc16Model CRC16_DECT_R = new Crc16Model(0x0589, 0x0000, 0x0001, false, false);
        public static Crc16Model CRC16_DECT_X = new Crc16Model(0x0589, 0x0000, 0x0000, false, false);
        /// <summary>
        /// DNP and EN_13757 share polynomial, initial value and final XOR, and differ only in the
        /// two reflection flags.
        /// </summary>
        public static Crc16Model CRC16_DNP = new Crc16Model(0x3D65, 0x0000, 0xFFFF, true, true);
        public static Crc16Model CRC16_EN_13757 = new Crc16Model(0x3D65, 0x0000, 0xFFFF, false, false);
        public static Crc16Model CRC16_GENIBUS = new Crc16Model(0x1021, 0xFFFF, 0xFFFF, false, false);
        public static Crc16Model CRC16_MAXIM = new Crc16Model(0x8005, 0x0000, 0xFFFF, true, true);
        public static Crc16Model CRC16_MCRF4XX = new Crc16Model(0x1021, 0xFFFF, 0x0000, true, true);
        public static Crc16Model CRC16_RIELLO = new Crc16Model(0x1021, 0xB2AA, 0x0000, true, true);
        public static Crc16Model CRC16_T10_DIF = new Crc16Model(0x8BB7, 0x0000, 0x0000, false, false);
        public static Crc16Model CRC16_TELEDISK = new Crc16Model(0xA097, 0x0000, 0x0000, false, false);
        public static Crc16Model CRC16_TMS37157 = new Crc16Model(0x1021, 0x89EC, 0x0000, true, true);
        public static Crc16Model CRC16_USB = new Crc16Model(0x8005, 0xFFFF, 0xFFFF, true, true);
        public static Crc16Model CRC16_A = new Crc16Model(0x1021, 0xC6C6, 0x0000, true, true);
        public static Crc16Model CRC16_KERMIT = new Crc16Model(0x1021, 0x0000, 0x0000, true, true);
        /// <summary>
        /// Crc16 uses this entry: polynomial 0x8005, register starting at 0xFFFF, no final XOR, and
        /// both reflection flags set. The flags are why Crc16 reflects each input byte and the
        /// final register.
        /// </summary>
        public static Crc16Model CRC16_MODBUS = new Crc16Model(0x8005, 0xFFFF, 0x0000, true, true);
        public static Crc16Model CRC16_X_25 = new Crc16Model(0x1021, 0xFFFF, 0xFFFF, true, true);
        /// <summary>
        /// Holds the same five values as CRC16_CCIT_ZERO; KERMIT differs from both only by
        /// reflecting.
        /// </summary>
        public static Crc16Model CRC16_XMODEM = new Crc16Model(0x1021, 0x0000, 0x0000, false, false);
    }
}
