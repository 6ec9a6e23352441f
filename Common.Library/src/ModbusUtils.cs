using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Library
{
    /// <summary>
    /// Converts between Modbus register data and the TALMEREN record layout the models translate:
    /// 22-byte records holding 16 data bytes at offsets 1 to 16, with byte 0 and bytes 17 to 21
    /// zero.
    /// </summary>
    public static class ModbusUtils
    {
        private const int DATA_BYTES_PER_RECORD = 16;
        private const int DATA_OFFSET_IN_RECORD = 1;
        private const int RECORD_LENGTH = 22;

        /// <summary>
        /// Swaps the two bytes of every register: { 1, 2, 3, 4 } gives { 2, 1, 4, 3 }. An odd last
        /// byte stays where it is.
        /// </summary>
        public static byte[] ReverseByPairs(this IList<byte> data)
        {
            byte[] result = data.ToArray();

            for (int i = 0; i + 1 < result.Length; i += 2)
            {
                result[i] = data[i + 1];
                result[i + 1] = data[i];
            }

            return result;
        }

        /// <summary>
        /// Cuts the data into 16-byte pieces, each copied into a new record of recordLength bytes
        /// at offset 1. A shorter last piece leaves the rest of its record zero.
        /// </summary>
        public static List<byte[]> ToTalmerenFormat(this IEnumerable<byte> data, int recordLength = RECORD_LENGTH)
        {
            byte[] bytes = data.ToArray();
            var records = new List<byte[]>();

            for (int i = 0; i < bytes.Length; i += DATA_BYTES_PER_RECORD)
            {
                var record = new byte[recordLength];
                Array.Copy(bytes, i, record, DATA_OFFSET_IN_RECORD, Math.Min(DATA_BYTES_PER_RECORD, bytes.Length - i));
                records.Add(record);
            }

            return records;
        }

        /// <summary>
        /// The reverse of ToTalmerenFormat: joins bytesPerRecord bytes from offset startIndex of each
        /// record and returns the first length of them, zero-filled if the records hold fewer.
        /// </summary>
        public static byte[] FromTalmerenFormat(IList<byte[]> records, int startIndex, int bytesPerRecord, int length)
        {
            byte[] result = new byte[length];

            for (int i = 0; i < records.Count && i * bytesPerRecord < length; i++)
            {
                int count = Math.Min(bytesPerRecord, length - i * bytesPerRecord);
                Array.Copy(records[i], startIndex, result, i * bytesPerRecord, count);
            }

            return result;
        }
    }
}
