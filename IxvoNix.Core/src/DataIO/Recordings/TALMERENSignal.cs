using System;
using Common.Library;

namespace IxvoNix.Core.DataIO.Recordings
{
    /// <summary>
    /// One recorder entry of a TALMEREN device: which module recorded (Source, RecorderAdress), when
    /// it was triggered (Time), where its data lies in the recorder memory (StartSector,
    /// SectorsCount) and at which sample of that data the trigger fell (StartByte). The device gives
    /// it as a 128-byte info block, read by <see cref="Create"/>:
    /// byte 0 source letter (<see cref="SourceModule"/>), bytes 1..7 trigger time in the TALMEREN
    /// time format, bytes 8..9 Id, byte 10 recorder address, byte 11 overflow flag, bytes 12..15
    /// start sector, bytes 16..17 sectors count, bytes 18..19 trigger sample; numbers big-endian.
    /// </summary>
    public class TALMERENSignal
    {
        public const int INFO_BLOCK_LENGTH = 128;

        /// <summary>
        /// Number of the entry in the recorder, counted from 1; the newest entry has the highest.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Nonzero once the recorder memory has wrapped around, so every entry is in use.
        /// </summary>
        public int Overflow { get; set; }
        public DateTime Time { get; set; }
        public SourceModule Source { get; set; }
        public int RecorderAdress { get; set; }
        public uint StartSector { get; set; }
        public int SectorsCount { get; set; }
        public int StartByte { get; set; }

        /// <summary>
        /// Reads an info block; null when the block is missing, too short or names no valid source.
        /// </summary>
        public static TALMERENSignal Create(byte[] infoBlock)
        {
            if (infoBlock == null || infoBlock.Length < 20)
                return null;

            var source = (SourceModule)infoBlock[0];
            if (!Enum.IsDefined(typeof(SourceModule), source) || source == SourceModule.INVALID)
                return null;

            return new TALMERENSignal()
            {
                Source = source,
                Time = TALMERENUtils.ParseTALMERENTime(infoBlock),
                Id = infoBlock.ToUInt16(8),
                RecorderAdress = infoBlock[10],
                Overflow = infoBlock[11],
                StartSector = infoBlock.ToUInt32(12),
                SectorsCount = infoBlock.ToUInt16(16),
                StartByte = infoBlock.ToUInt16(18),
            };
        }

        public override string ToString()
        {
            return $"{Id}: {Source}, {Time:yyyy.MM.dd HH:mm:ss.fff}";
        }
    }
}
