/*
 * Helpers for TALMEREN frames: checking a confirmation frame, slicing the data part out of a
 * frame, reading a program date from fixed byte positions, and converting a DateTime to and from a
 * packed time layout. The time writer and reader are a pair. ParseTalmerenDateTime packs
 * milliseconds, minute, hour, day, month and year into bytes 1 to 7, with extra flags in spare
 * high bits, and ParseTALMERENTime reads the same positions back. Both use BitConverter, whose
 * byte order follows the host.
 */
using System;
using System.Linq;

namespace Common.Library
{
    public static class TALMERENUtils
    {
        /// <summary>
        /// Null gives false. Every byte from index 7 on must be 0xD5, so a frame of seven bytes or
        /// fewer returns true. Callers pass it as a method group through `using static`, which an
        /// extension method cannot be, so frame.IsConfirmationFrame() is in TALMERENExtensions.
        /// </summary>
        public static bool IsConfirmationFrame(byte[] frame)
        {
            if (frame == null)
                return false;

            return frame.Skip(7).All(x => x == 0xD5);
        }

        /// <summary>
        /// An extension method; null gives null. It skips dataColumnIndex elements and keeps at
        /// most maximumBits elements, so with the defaults a 10-byte input yields its bytes 6 to 9.
        /// </summary>
        public static byte[] GetActualData(this System.Collections.Generic.IEnumerable<byte> data, int dataColumnIndex = 6, int maximumBits = 22)
        {
            if (data == null)
                return null;

            return data.Skip(dataColumnIndex).Take(maximumBits).ToArray();
        }

        /// <summary>
        /// The year is frame[7] * 100 + frame[8], so bytes 20 and 23 give 2023. The month comes
        /// from frame[9] and the day from frame[10]; each is checked against the range DateTime
        /// bounds allow (1 to 12, 1 to 31), and an out-of-range value gives null. The frame must
        /// hold at least 11 bytes.
        /// </summary>
        public static DateTime? ParseProgramVersion(byte[] frame)
        {
            int yearBytes = frame[7] * 100 + frame[8];

            if (yearBytes < DateTime.MinValue.Year || yearBytes > DateTime.MaxValue.Year)
                return null;

            int monthBytes = frame[9];

            if (monthBytes < DateTime.MinValue.Month || monthBytes > DateTime.MaxValue.Month)
                return null;

            int dayBytes = frame[10];

            if (dayBytes < DateTime.MinValue.Day || dayBytes > DateTime.MaxValue.Day)
                return null;

            return new DateTime(yearBytes, monthBytes, dayBytes);
        }

        public static byte[] ParseTalmerenDateTime(DateTime time)
        {
            byte[] bytes = new byte[20];

            // Stores the milliseconds within the minute, so 45.250 s gives 45250. Its four bytes
            // land at indices 1 to 4, and the next lines overwrite indices 3 and 4, leaving the
            // low two bytes at 1 and 2.
            System.BitConverter.GetBytes(time.Millisecond + (time.Second * 1000)).CopyTo(bytes, 1);

            // Element [0] of BitConverter.GetBytes is the low byte on a little-endian host. Each
            // field stored here fits in one byte.
            bytes[3] = System.BitConverter.GetBytes(time.Minute)[0];
            bytes[4] = System.BitConverter.GetBytes(time.Hour)[0];
            bytes[5] = System.BitConverter.GetBytes(time.Day)[0];
            bytes[6] = System.BitConverter.GetBytes(time.Month)[0];

            // Counts centuries after 2000: for 2150, (150 / 1000 * 10) + (150 / 100) is 0 + 1 = 1.
            // Values above 16 are capped at 16, with the year byte set to 127.
            byte tempYear = (byte)(((time.Year - 2000) / 1000 * 10) + ((time.Year - 2000) / 100));

            if (tempYear > 16)
            {
                tempYear = 16;
                bytes[7] = 127;
            }
            else
            {
                // Stores the two-digit year, such as 23 for 2023. It fits in bits 0 to 6, leaving
                // bit 7 for the daylight flag set below.
                bytes[7] = System.BitConverter.GetBytes((time.Year % 100))[0];
            }

            // The century count is spread over bits 6 and 7 of the minute and hour bytes, low bit
            // first; ParseTALMERENTime reads them back in this order.
            BitUtils.ToggleBit(ref bytes[3], 6, BitUtils.IsBitSet(tempYear, 0));
            BitUtils.ToggleBit(ref bytes[3], 7, BitUtils.IsBitSet(tempYear, 1));
            BitUtils.ToggleBit(ref bytes[4], 6, BitUtils.IsBitSet(tempYear, 2));
            BitUtils.ToggleBit(ref bytes[4], 7, BitUtils.IsBitSet(tempYear, 3));

            // Monday to Saturday keep their .NET values 1 to 6, and Sunday becomes 7. Bits 5 to 7
            // of the day byte hold this value next to the day number, so Wednesday the 15th gives
            // 15 | 3 << 5 = 0x6F.
            int newDayOfTheWeek = time.DayOfWeek == DayOfWeek.Sunday
                ? 7
                : (int)time.DayOfWeek;

            bytes[5] |= (byte)(newDayOfTheWeek << 5);

            // Clears bits 7, 6 and 5 of the month byte.
            for (int i = 7; i > 4; i--)
            {
                BitUtils.ClearBit(ref bytes[6], i);
            }

            // Uses the machine's local time zone, so the same DateTime can encode differently on
            // hosts with other zone settings.
            if (TimeZoneInfo.Local.IsDaylightSavingTime(time))
            {
                BitUtils.SetBit(ref bytes[7], 7);
            }
            else
            {
                BitUtils.ClearBit(ref bytes[7], 7);
            }

            return bytes;
        }

        /// <summary>
        /// Reverses ParseTalmerenDateTime. Null, or fields that form no valid date, give
        /// DateTime.MinValue.
        /// </summary>
        public static DateTime ParseTALMERENTime(byte[] data)
        {
            if (data == null)
            {
                return DateTime.MinValue;
            }

            // Reads indices 1 to 7, so data needs at least eight bytes. The two millisecond bytes
            // go through BitConverter in host order, matching how the writer stored them.
            int msInMinute = BitConverter.ToUInt16(new byte[] { data[1], data[2] }, 0);
            int minutes = Math.Abs(BitUtils.TakeBits(data[3], 0, 6));
            int hours = Math.Abs(BitUtils.TakeBits(data[4], 0, 5));
            int day = Math.Abs(BitUtils.TakeBits(data[5], 0, 5));
            int month = Math.Abs(BitUtils.TakeBits(data[6], 0, 4));
            int year = Math.Abs(BitUtils.TakeBits(data[7], 0, 7));
            // Collects the four century bits in the writer's order, low bit first.
            var bits = new System.Collections.BitArray(new bool[]
            {
                BitUtils.IsBitSet(data[3], 6),
                BitUtils.IsBitSet(data[3], 7),
                BitUtils.IsBitSet(data[4], 6),
                BitUtils.IsBitSet(data[4], 7)
            });
            byte properValue = 0;

            // Sums 2^i for each set bit. If only data[4] bit 6 is set, that gives 4, so a year
            // field of 23 becomes 2423.
            for (int i = 0; i < bits.Length; ++i)
            {
                if (bits[i] == true)
                {
                    properValue += (byte)Math.Pow(2, i);
                }
            }

            year += properValue * 100;
            year += 2000;

            // Splits msInMinute into seconds and milliseconds, so 45250 becomes 45 s and 250 ms.
            // Fields DateTime rejects, such as 60 seconds or month 0, throw and fall through to
            // DateTime.MinValue.
            try
            {
                return new DateTime(year, month, day, hours, minutes, msInMinute / 1000, msInMinute - (msInMinute / 1000) * 1000);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// An extension method. Each piece from StringUtils.SplitByCount(serial, 2) is parsed as
        /// hex, up to count pieces. All count bytes are copied into target at index, so slots
        /// without a piece are written as zero. It returns how many pieces were parsed. A non-hex
        /// piece throws FormatException, and target must have count bytes of room from index.
        /// </summary>
        public static int GetSerialBytesFromHex(this string serial, byte[] target, int index, int count = 3)
        {
            byte[] bytesToSave = new byte[count];
            var split = StringUtils.SplitByCount(serial, 2).Take(count).ToArray();

            for (int i = 0; i < split.Length; ++i)
            {
                bytesToSave[i] = Convert.ToByte(split[i], 16);
            }

            Array.Copy(bytesToSave, 0, target, index, count);

            return split.Length;
        }
    }
}
