/*
 * Loads recordings from a raw SD-card drive in two stages that share one RawDataReader.
 * GatherInfos reads the information table starting at sector 128. GetMeasurementsData then seeks
 * to each measurement's sector and reads eight back-to-back channel blocks. TranslateAnalogData
 * unrolls each block, a circular buffer, into time order around the trigger. A measurement
 * starting within 2 s of the current Recording's start joins it as another Packet, and a failure
 * in either stage is logged and turns the whole load into an empty list.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.DataIO.Recordings;
using IxvoNix.Belroto.FileHandling;
using IxvoNix.Belroto.Measurements;
using IxvoNix.Belroto.Strategies.Interfaces;
using IxvoNix.Belroto.Strategies.Models;
using IxvoNix.Belroto.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Common.Library.TALMERENUtils;

namespace IxvoNix.Belroto.Strategies.CZAZSZ
{
    public class CZAZSZSDCardStrategy : ISDCardStrategy
    {
        /// <summary>
        /// Pairs a channel address as stored in a Measurement with its CZAZSZ address;
        /// DetermineAddress looks up by the first item, so 3 gives 11 and 7 gives 0.
        /// </summary>
        private readonly List<(int ixvonixAddress, int czazszAddress)> addressesBinding = new List<(int ixvonixAddress, int czazszAddress)>()
        {
            (0, 1), (1, 5), (2, 9), (3, 11), (4, 13), (5, 15), (6, 23), (7, 0),              
        };

        private const int SECTOR_SIZE = 512;
        private const int MEASUREMENT_DATA_START_SECTOR = 1024;
        private const int INFORMATION_DATA_START_SECTOR = 128;
        private const int MEASUREMENT_DATA_SECTORS_COUNT = 128;
        private const int INFORMATION_BLOCK_SIZE = 512;
        private const int IO_HIGH_MASK = 6;
        private const int IO_LOW_MASK = 9;

        private const int CURRENT_FREQUENCY = 50;
        private const int MEASUREMENT_FREQUENCY = 3200;
        private const double TIME_BETWEEN_VALUES = 1.0 / (double)MEASUREMENT_FREQUENCY;
        private const int NUMBER_OF_ANALOG_CHANNELS = 8;

        private const int CZAZSZ_ID = 33;
        private const double CZAZSZ_MULTIPLIER = 0.01;
        private const double CZAZSZ_OFFSET = 0.0;
        private const string CZAZSZ_ANALOG_DATA_UNIT = "A";

        private const int NUMBER_OF_BINARY_MODULES_IN_BATCH = 4;
        private const int NUMBER_OF_TRACKS_IN_BINARY_MODULE = 8;
        private const int TRUE_VALUE_MASK = 6;
        private const int FALSE_VALUE_MASK = 9;

        private const int NUMBER_OF_VALUES_AFTER_TRIGGER = 25600;
        private const int NUMBER_OF_VALUES_BEFORE_TRIGGER = 7167;
        private const int VALUES_DATA_COUNT = 32767;
        private const short FILLER_VALUE = short.MinValue;

        /// <summary>
        /// The using block disposes the reader on every return path. An exception from either stage
        /// is caught, logged and replaced by an empty list, so a failed load looks the same to
        /// callers as an empty card.
        /// </summary>
        public async Task<List<Recording>> LoadAsync(string driveName)
        {
            using (var reader = new RawDataReader(driveName))
            {
                List<Measurement> loadedInfos = null;
                try
                {
                    loadedInfos = await GatherInfos(reader);
                    Reporter.Log(LOG_ENTRY_TYPE.INFO, $"Gathered infos, count = {loadedInfos.Count}");
                }
                catch (Exception ex)
                {
                    Reporter.LogError("Error while loading measurement infos", ex);
                    return new List<Recording>();
                }

                List<Recording> loadedRecordings = null;
                try
                {
                    loadedRecordings = await GetMeasurementsData(reader, loadedInfos);
                }
                catch (Exception ex)
                {
                    Reporter.LogError($"Error while loading measurements data", ex);
                    return new List<Recording>();
                }

                return loadedRecordings;
            }
        }

        private async Task<List<string>> GatherLabelsAsync(RawDataReader reader)
        {
            // Labels start at byte 32768 (sector 64) and take 32768 bytes: 64 sectors of 16 slots
            // of 32 bytes, at most 1024 labels, which is the initial capacity data.Length / 32.
            reader.SetAddress(32768L);
            var data = await reader.ReadAsync(32768);

            var loadedLabels = new List<string>(data.Length / 32);
            for (int i = 0; i < data.Length / SECTOR_SIZE; i++)
            {
                loadedLabels.AddRange(TranslateModuleLabels(data, i));
            }

            return loadedLabels;
        }

        /// <summary>
        /// Copies each 32-byte slot of one sector and keeps only slots that translate to non-empty
        /// text, so once any slot is empty, positions in the result no longer match slot positions.
        /// </summary>
        private IEnumerable<string> TranslateModuleLabels(byte[] labelsData, int index)
        {
            int sectorStartIndex = index * SECTOR_SIZE;

            for (int i = 0; i < 16; i++)
            {
                var block = new byte[32];
                Array.Copy(labelsData, sectorStartIndex + 32 * i, block, 0, block.Length);
                var label = StandardLabelTranslator.Translate(block, 16, 1);
                if (!string.IsNullOrEmpty(label))
                {
                    yield return label;
                }
            }
        }

        private void MatchDataSetsWithLabels(List<Packet> loadedPackets, List<string> loadedLabels)
        {
        }

        /// <summary>
        /// Builds one Recording per group of measurements. A measurement starting more than 2 s
        /// after the current Recording's StartTime opens a new Recording; otherwise its channels
        /// become another Packet on the current one. Header numbering advances only when a
        /// Recording is created.
        /// </summary>
        private async Task<List<Recording>> GetMeasurementsData(RawDataReader reader, IEnumerable<Measurement> measurements)
        {
            var loadedData = new List<Recording>();
            var measurementsArray = measurements.ToArray();

            int index = 0;
            Recording lastRecording = null;
            for (int i = 0; i < measurementsArray.Length; i++)
            {
                var info = measurementsArray[i];
                // TriggerIndex counts samples at 3200 Hz, so an index of 3200 puts the trigger 1 s
                // after StartTime; the Recording then starts 2.2396875 s (7167 samples) before the
                // trigger.
                var triggerTime = info.StartTime + TimeSpan.FromSeconds(info.TriggerIndex * TIME_BETWEEN_VALUES);

                if (lastRecording == null || (info.StartTime - lastRecording.StartTime) > TimeSpan.FromSeconds(2))
                {
                    lastRecording = new Recording()
                    {
                        /* CZAZSZ Info properties */
                        TriggerAddress = info.TriggerIndex,
                        TriggerTime = triggerTime,
                        StartTime = triggerTime - TimeSpan.FromSeconds(2.2396875),
                        SampleRates = new SampleRateInfo[]
                        {
                            new SampleRateInfo()
                            {
                                SampleRate = MEASUREMENT_FREQUENCY,
                                NumberOfLastSample = VALUES_DATA_COUNT
                            }
                        },
                        Frequency = CURRENT_FREQUENCY,
                        DeviceId = CZAZSZ_ID,
                        NRates = 1,
                        NumOfAnalogChannels = NUMBER_OF_ANALOG_CHANNELS,
                        NumOfDigitalChannels = 0,
                        Span = info.Span,
                        TimeMultiplier = 1.0,
                        Header = $"{index++} - {info.StartTime:yyyy.MM.dd HH:mm:sss}",
                        NumOfChannels = NUMBER_OF_ANALOG_CHANNELS,
                        StationName = string.Empty,
                    };
                    loadedData.Add(lastRecording);
                }

                // Sector is a sector number, so the byte offset is Sector * 512; for example,
                // sector 1024 starts at byte 524288.
                reader.SetAddress(info.Sector * SECTOR_SIZE);
                var sets = new List<AnalogDataSet>(NUMBER_OF_ANALOG_CHANNELS);
                for (int j = 0; j < NUMBER_OF_ANALOG_CHANNELS; j++)
                {
                    // There is no seek between reads, so the code expects the channels to follow
                    // one another, each 65536 bytes = 32768 samples = 128 sectors, making one
                    // measurement 512 KiB.
                    var data = await reader.ReadAsync(65536);
                    var translatedData = TranslateAnalogData(data, info.TriggerIndex);
                    sets.Add(new AnalogDataSet()
                    {
                        Index = j + 1,
                        Name = $"Pomiar {j + 1}",
                        Phase = "1",
                        CicuitComponent = string.Empty,
                        Unit = CZAZSZ_ANALOG_DATA_UNIT,
                        Multiplier = CZAZSZ_MULTIPLIER,
                        Offset = CZAZSZ_OFFSET,
                        Skew = TimeSpan.Zero,
                        Min = translatedData.Min(),
                        Max = translatedData.Max(),
                        Primary = 1,
                        Secondary = 1,
                        Scaling = 'P',
                        RawValues = translatedData,
                        IsDisplayed = false
                    });
                }
                // Packets is appended to rather than replaced, so a grouped Recording carries one
                // Packet of eight channels per measurement.
                lastRecording.Packets.Add(new Packet(sets));
            }

            return loadedData;
        }

        /// <summary>
        /// Falls back to the stored address when the binding has no entry: First throws
        /// InvalidOperationException, and the catch returns info.Address instead, so 9 stays 9.
        /// </summary>
        private int DetermineAddress(Measurement info)
        {
            try
            {
                var (_, czazszAddress) = addressesBinding.First(x => x.ixvonixAddress == info.Address);
                return czazszAddress;
            }
            catch
            {
                return info.Address;
            }
        }

        private async Task<List<Measurement>> GatherInfos(RawDataReader reader)
        {
            var loadedInfos = new List<Measurement>(SECTOR_SIZE);
            reader.SetAddress(INFORMATION_DATA_START_SECTOR * SECTOR_SIZE);

            // The first 512-byte block is a header whose Index gives how many information blocks
            // follow; the loop relies on each ReadAsync continuing from where the previous read
            // ended.
            var lastInfoStruct = TranslateInformationStructure(await reader.ReadAsync(INFORMATION_BLOCK_SIZE));

            for (int i = 1; i <= lastInfoStruct.Index; i++)
            {
                var loadedInfoData = await reader.ReadAsync(INFORMATION_BLOCK_SIZE);
                var measurement = TranslateInformationStructure(loadedInfoData);
                // A block whose Index is 0 or less, such as an all-zero block, ends the list early
                // even if the header announced more.
                if (measurement.Index <= 0)
                    break;
                loadedInfos.Add(measurement);
            }
            return loadedInfos;
        }

        /// <summary>
        /// Decodes one 512-byte information block at fixed offsets, with multi-byte fields
        /// little-endian: index at 0, sector at 2, trigger index at 6, type byte at 15 and address
        /// at 20. An 8-byte slice is handed to ParseTALMERENTime. Any exception, such as a block
        /// too short for these offsets, is logged and yields a default Measurement.
        /// </summary>
        private Measurement TranslateInformationStructure(byte[] informationData)
        {
            try
            {
                return new Measurement()
                {
                    Index = Common.Library.Translator.ToUInt16(informationData, 0, Endianness.LittleEndian),
                    Sector = Common.Library.Translator.ToUInt32(informationData, 2, Endianness.LittleEndian),
                    TriggerIndex = Common.Library.Translator.ToUInt16(informationData, 6, Endianness.LittleEndian),
                    Type = (MEASUREMENT_TYPE)informationData[15],
                    StartTime = ParseTALMERENTime(informationData.Skip(7).Take(8).ToArray()),
                    Address = Common.Library.Translator.ToUInt16(informationData, 20, Endianness.LittleEndian)
                };
            }
            catch (Exception ex)
            {
                Reporter.LogError("Error in CZAZSZSDCardStrategy in method TranslateInformationStructure", ex);
                return new Measurement();
            }
        }

        /// <summary>
        /// Returns true for empty text; any character that is not a letter, digit, separator or
        /// punctuation makes it false.
        /// </summary>
        private bool IsReadableText(string text)
        {
            foreach (var character in text)
            {
                if (!char.IsLetterOrDigit(character) && !char.IsSeparator(character) && !char.IsPunctuation(character))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Unrolls one channel's circular buffer into time order. The input needs at least 25600
        /// samples, and triggerAddress must be within 0 and sample count minus 1. With 32768
        /// samples startIndex is 7168: the trigger sample lands at index 7169 and the 25598 samples
        /// after it fill up to the end. Indices 7168 down to 0 take the 7169 samples before it,
        /// wrapping past 0, so each sample is used once.
        /// </summary>
        public short[] TranslateAnalogData(byte[] data, int triggerAddress)
        {
            var moduleValues = new short[data.Length / 2];
            var moduleValuesIndex = 0;
            short max = 0;
            short min = 0;
            for (int i = 0; i < data.Length; i += 2)
            {
                var value = Common.Library.Translator.ToInt16(data, i, Endianness.LittleEndian);
                if (value > max) max = value;
                if (value < min) min = value;
                moduleValues[moduleValuesIndex++] = value;
            }

            var decompressedData = new short[moduleValues.Length];
            var startIndex = decompressedData.Length - NUMBER_OF_VALUES_AFTER_TRIGGER;

            // For example, with trigger 100 index 7169 gets moduleValues[100], and the last index
            // gets moduleValues[25698].
            var i2 = triggerAddress;
            for (int i = 1 ; i < NUMBER_OF_VALUES_AFTER_TRIGGER; i++)
            {
                decompressedData[startIndex + i] = moduleValues[i2];
                i2 = i2 >= moduleValues.Length - 1 ? 0 : i2 + 1;
            }

            // Starts one sample before the trigger and wraps to the last sample when the trigger
            // is 0; with trigger 100, index 7168 gets moduleValues[99] and index 0 gets
            // moduleValues[25699].
            var i3 = triggerAddress <= 0 ? moduleValues.Length - 1 : triggerAddress - 1;
            for (int i = 0; i <= startIndex; i++)
            {
                decompressedData[startIndex - i] = moduleValues[i3];
                i3 = i3 <= 0 ? moduleValues.Length - 1 : i3 - 1;
            }

            return decompressedData;
        }
    }
}
