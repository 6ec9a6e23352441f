/*
 * Turns one recording's raw sector data into a ComtradeRecording of analog and digital channels.
 * The stream is rewound once and then read strictly in order: each signal in the recording info
 * picks a reader by its Source, and that reader consumes a fixed number of blocks, so the signal
 * list must match the byte layout. Analog blocks become big-endian 16-bit samples, and binary
 * blocks are unpacked four bits per channel into eight on/off channels. Every channel is then
 * rotated around the signal's StartByte so the trigger lands at the same index. Channel names come
 * from the module headers given to the constructor, with generated names as a fallback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxvoNix.Core.DataIO.Recordings;

namespace TALMEREN.FileServer.Strategies.Interpreting
{
    public class TALMERENRecordingDataInterpreter
    {
        private const int SECTOR_SIZE = 512;
        /// <summary>
        /// 128 × 512 = 65536 bytes per analog channel, which is 32768 two-byte samples and matches
        /// VALUES_DATA_COUNT.
        /// </summary>
        private const int MEASUREMENT_DATA_SECTORS_COUNT = 128;
        /// <summary>
        /// Binary blocks are twice that size, 256 × 512 = 131072 bytes, and unpack into eight
        /// channels of 32768 samples each.
        /// </summary>
        private const int MODULE_BINARY_DATA_SECTORS_COUNT = 256;
        private const int MEASUREMENT_FREQUENCY = 3200;
        
        private const double CZAZSZ_MULTIPLIER = 1d/10d;
        private const double NAD_MULTIPLIER = 1d/100d;

        private const double CZAZSZ_OFFSET = 0;
        private const double NAD_OFFSET = 0;
        
        private const Int32 NUMBER_OF_BINARY_MODULES_IN_BATCH = 4;
        /// <summary>
        /// Compared for equality with each 4-bit field, not applied as a bit mask.
        /// </summary>
        private const Int32 TRUE_VALUE_MASK = 0x6;
        /// <summary>
        /// With 32768 samples per channel, this leaves 32768 − 25600 = 7168 as the pre-trigger
        /// offset in PositionDataWithTriggerAddress.
        /// </summary>
        private const Int32 NUMBER_OF_VALUES_AFTER_TRIGGER = 25600;
        private const Int32 VALUES_DATA_COUNT = 32768;
        private const Int32 NUMBER_OF_DATASETS_IN_ANALOG_PACKET = 8;
        private const Int32 NUMBER_OF_DATASETS_IN_CZAZSZ_PACKET = 16;

        private const int CZAZSZ_ID_TYPE = 33;
        private const int MWE_ID_TYPE = 0;
        private const int SOLVATIX_ID_TYPE = 254;
        private const int WSM_ID_TYPE = 5;
        private const int NAD_ID_TYPE = 4;

        private readonly ModuleHeadersData[] _headers;

        public TALMERENRecordingDataInterpreter( ModuleHeadersData[] modulesHeaders )
        {
            if (modulesHeaders == null)
            {
                throw new ArgumentNullException(nameof(modulesHeaders));
            }

            // Stored as given; the readers look up channel names in it by ModuleType and Address.
            _headers = modulesHeaders;
        }

        /// <summary>
        /// Rejects info that is not a TALMERENRecording and streams that cannot both read and seek,
        /// because decoding starts with a seek to the beginning.
        /// </summary>
        public ComtradeRecording InterpretData( Recording recordingInfo, MemoryStream recordingData )
        {
            if (recordingInfo == null)
            {
                throw new ArgumentNullException(nameof(recordingInfo));
            }

            if (recordingData == null)
            {
                throw new ArgumentNullException(nameof(recordingData));
            }

            var zszRecordingInfo = recordingInfo as TALMERENRecording;
            if (zszRecordingInfo == null)
            {
                throw new ArgumentException("Recording info was not meant for CZAZ-SZ");
            }

            if (!recordingData.CanRead || !recordingData.CanSeek)
            {
                throw new ArgumentException("Memory stream is in invalid state");
            }

            return CreateRecordingFromRawData(zszRecordingInfo, recordingData);
        }

        private ComtradeRecording CreateRecordingFromRawData( TALMERENRecording zszRecordingInfo,
                                                              MemoryStream recordingData )
        {
            // ToArray makes the lazy readers run now, in order, reading the whole stream before
            // the sets are split by type.
            DataSet[] dataSets = CreateDataSetsFromRawData(zszRecordingInfo, recordingData).ToArray();

            // The split keeps each kind in the order it was read, so channel order follows signal
            // order.
            var analogDataSets = dataSets.OfType<AnalogDataSet>().ToArray();
            var digitalDataSets = dataSets.OfType<DigitalDataSet>().ToArray();
            return new ComtradeRecording()
            {
                AnalogChannels = analogDataSets,
                DigitalChannels = digitalDataSets,
                NumOfAnalogChannels = analogDataSets.Length,
                NumOfDigitalChannels = digitalDataSets.Length,
                DeviceId = zszRecordingInfo.Id,
                TriggerTime = zszRecordingInfo.Time,
                NumOfChannels = analogDataSets.Length + digitalDataSets.Length,
                StartTime = zszRecordingInfo.DateAndTime,
                Frequency = MEASUREMENT_FREQUENCY,
                NRates = 1,
                SampleRates = new[]
                {
                    new SampleRateInfo()
                    {
                        // Each channel holds exactly VALUES_DATA_COUNT samples at the single 3200
                        // rate, so the last sample number equals the channel length.
                        NumberOfLastSample = VALUES_DATA_COUNT,
                        SampleRate = MEASUREMENT_FREQUENCY,
                    }
                },
            };
        }

        private IEnumerable<DataSet> CreateDataSetsFromRawData( TALMERENRecording zszRecordingInfo, MemoryStream recordingData )
        {
            // Runs only when enumeration starts. Each later read continues where the previous
            // signal's reader stopped, so signals are decoded in list order and none can be
            // skipped.
            recordingData.Seek(0, SeekOrigin.Begin);
            foreach (var signal in zszRecordingInfo.Signals)
            {
                foreach (var dataSet in CreateDataSetsFromSegment(signal, recordingData))
                {
                    yield return dataSet;
                }
            }
        }

        private IEnumerable<DataSet> CreateDataSetsFromSegment( TALMERENSignal signal, MemoryStream recordingData )
        {
            // The switch runs at call time, but the readers it returns are lazy iterators that
            // read the stream only as they are enumerated. Per signal, CZAZSZ consumes 16 analog
            // blocks, ANALOG 8 analog blocks, and INPUTS and OUTPUTS 4 binary blocks each.
            switch (signal.Source)
            {
                case SourceModule.CZAZSZ:
                    return CreateCzazszAnalogDataSets(signal, recordingData);
                case SourceModule.ANALOG:
                    return CreateAnalogDataSets(signal, recordingData);
                case SourceModule.INPUTS:
                    return CreateDigitalInputsDataSet(signal, recordingData);
                case SourceModule.OUTPUTS:
                    return CreateDigitalOutputsDataSet(signal, recordingData);
                default:
                    throw new ArgumentException($"Invalid source type, type = {signal.Source}");
            }
        }

        private IEnumerable<DataSet> CreateDigitalOutputsDataSet( TALMERENSignal signal, MemoryStream recordingData )
        {
            // The WSM block is read first and the three MWY blocks after it, matching their order
            // in the stream; together they make up the four binary blocks of an outputs signal.
            foreach (var dataSet in CreateDigitalSetsForWsms(signal, recordingData))
            {
                yield return dataSet;
            }

            foreach (var dataSet in CreateDigitalSetsForMwys(signal, recordingData))
            {
                yield return dataSet;
            }
        }

        private IEnumerable<DigitalDataSet> CreateDigitalSetsForMwys( TALMERENSignal signal, MemoryStream recordingData )
        {
            // Starts at 1, so only three blocks are read here; the WSM reader has already taken
            // the first block of the batch.
            for (int deviceIndex = 1; deviceIndex < NUMBER_OF_BINARY_MODULES_IN_BATCH; deviceIndex++)
            {
                byte[] data = new byte[MODULE_BINARY_DATA_SECTORS_COUNT * SECTOR_SIZE];
                if (recordingData.Read(data, 0, data.Length) != MODULE_BINARY_DATA_SECTORS_COUNT * SECTOR_SIZE)
                {
                    throw new InvalidDataException("Not enough data in data buffer");
                }

                // Block number deviceIndex uses the (deviceIndex − 1)-th SOLVATIX module by
                // ascending Address. With fewer modules the lookup yields null and generated names
                // are used.
                var solvatixModuleHeaders = _headers.Where(x => x.ModuleType == SOLVATIX_ID_TYPE).OrderBy(x => x.Address)
                                               .ElementAtOrDefault(deviceIndex - 1)
                                               ?.Headers;

                List<short[]> translatedDataList = TranslateBatchBinaryData(data);
                for (int addressIndex = 0; addressIndex < translatedDataList.Count; addressIndex++)
                {
                    short[] positionedData = PositionDataWithTriggerAddress(translatedDataList[addressIndex],
                                                                           signal.StartByte);
     
                    // Index restarts at 1 in every block, so the three blocks give 24 sets with
                    // repeating indexes.
                    yield return new DigitalDataSet()
                    {
                        Index = addressIndex + 1,
                        Name = solvatixModuleHeaders?.ElementAtOrDefault(addressIndex) ?? $"Moduł {addressIndex}, Pomiar {1}",
                        Phase = "1",
                        CicuitComponent = string.Empty,
                        NormalState = false,
                        RawValues = positionedData,
                    };
                }
            }

        }

        private IEnumerable<DigitalDataSet> CreateDigitalSetsForWsms( TALMERENSignal signal, MemoryStream recordingData )
        {
            // Each of the eight channels is named from the first header of a different WSM module:
            // the n-th channel from the n-th module by ascending Address.
            var wsmsModulesHeaders = _headers.Where(x => x.ModuleType == WSM_ID_TYPE).OrderBy(x => x.Address).Select(x => x.Headers[0]).ToArray();
            
            byte[] data = new byte[MODULE_BINARY_DATA_SECTORS_COUNT * SECTOR_SIZE];
            if (recordingData.Read(data, 0, data.Length) != MODULE_BINARY_DATA_SECTORS_COUNT * SECTOR_SIZE)
            {
                throw new InvalidDataException("Not enough data in data buffer");
            }
            List<short[]> translatedDataList = TranslateBatchBinaryData(data);

            for (int addressIndex = 0; addressIndex < translatedDataList.Count; addressIndex++)
            {
                short[] positionedData = PositionDataWithTriggerAddress(translatedDataList[addressIndex],
                                                                        signal.StartByte);

                yield return new DigitalDataSet()
                {
                    Index = addressIndex + 1,
                    Name = wsmsModulesHeaders?.ElementAtOrDefault(addressIndex) ?? $"Moduł {addressIndex}, Pomiar {1}",
                    Phase = "1",
                    CicuitComponent = string.Empty,
                    NormalState = false,
                    RawValues = positionedData,
                };
            }
        }

        private IEnumerable<DataSet> CreateDigitalInputsDataSet( TALMERENSignal signal, MemoryStream recordingData )
        {
            // Four consecutive binary blocks, one per input module, give 32 digital sets.
            for (int deviceIndex = 0; deviceIndex < NUMBER_OF_BINARY_MODULES_IN_BATCH; deviceIndex++)
            {
                byte[] data = new byte[MODULE_BINARY_DATA_SECTORS_COUNT * SECTOR_SIZE];
                if (recordingData.Read(data, 0, data.Length) != MODULE_BINARY_DATA_SECTORS_COUNT * SECTOR_SIZE)
                {
                    throw new InvalidDataException("Not enough data in data buffer");
                }

                // Input modules are matched by exact address; for example, RecorderAdress 2 and
                // deviceIndex 3 give 1 + 8 + 3 = 12.
                var digitalModuleHeaders = _headers.Where(x => x.ModuleType == MWE_ID_TYPE)
                                                            .FirstOrDefault(x => x.Address == 1 + signal.RecorderAdress*4 + deviceIndex)
                                                            ?.Headers;

                List<short[]> translatedDataList = TranslateBatchBinaryData(data);
                for (int addressIndex = 0; addressIndex < translatedDataList.Count; addressIndex++)
                {
                    short[] positionedData = PositionDataWithTriggerAddress(translatedDataList[addressIndex],
                                                                            signal.StartByte);

                    yield return new DigitalDataSet()
                    {
                        Index = addressIndex + 1,
                        Name = digitalModuleHeaders?.ElementAtOrDefault(addressIndex) ?? $"Moduł {deviceIndex+1}, Pomiar {addressIndex+1}",
                        Phase = "1",
                        CicuitComponent = string.Empty,
                        NormalState = false,
                        RawValues = positionedData,
                    };
                }
            }
        }

        private IEnumerable<DataSet> CreateAnalogDataSets( TALMERENSignal signal, MemoryStream recordingData )
        {
            // NAD modules are taken in ascending Address order and picked by RecorderAdress − 2,
            // so RecorderAdress 2 selects the first. An index outside the list gives null and the
            // fallback names.
            var nadModuleHeaders = _headers.Where(x => x.ModuleType == NAD_ID_TYPE).OrderBy(x => x.Address)
                                                   .ElementAtOrDefault(signal.RecorderAdress - 2)
                                                   ?.Headers;
            for (int i = 0; i < NUMBER_OF_DATASETS_IN_ANALOG_PACKET; i++)
            {
                byte[] data = new byte[MEASUREMENT_DATA_SECTORS_COUNT * SECTOR_SIZE];
                if (recordingData.Read(data, 0, data.Length) != MEASUREMENT_DATA_SECTORS_COUNT * SECTOR_SIZE)
                {
                    throw new InvalidDataException("Not enough data in data buffer");
                }

                short[] translatedData = TranslateAnalogData(data);
                short[] positionedData = PositionDataWithTriggerAddress(translatedData, signal.StartByte);

                yield return new AnalogDataSet()
                {
                    Index = i + 1,
                    Name = nadModuleHeaders?.ElementAtOrDefault(i) ?? $"Pomiar {i+1}",
                    Phase = "1",
                    CicuitComponent = string.Empty,
                    Unit = "A",
                    Multiplier = NAD_MULTIPLIER,
                    Offset = 0,
                    Skew = new TimeSpan(),
                    Min = positionedData.Min(),
                    Max = positionedData.Max(),
                    Primary = 1,
                    Secondary = 1,
                    Scaling = 'P',
                    RawValues = positionedData,
                };
            }
        }

        private IEnumerable<DataSet> CreateCzazszAnalogDataSets( TALMERENSignal signal, MemoryStream recordingData )
        {
            // Only the first module of the CZAZSZ type supplies names, for up to 16 channels.
            var czazModuleHeaders = _headers.FirstOrDefault(x => x.ModuleType == CZAZSZ_ID_TYPE)
                                                    ?.Headers;


            for (int i = 0; i < NUMBER_OF_DATASETS_IN_CZAZSZ_PACKET; i++)
            {
                byte[] data = new byte[MEASUREMENT_DATA_SECTORS_COUNT * SECTOR_SIZE];
                if (recordingData.Read(data, 0, data.Length) != MEASUREMENT_DATA_SECTORS_COUNT * SECTOR_SIZE)
                {
                    throw new InvalidDataException("Not enough data in data buffer");
                }

                short[] translatedData = TranslateAnalogData(data);
                short[] positionedData = PositionDataWithTriggerAddress(translatedData, signal.StartByte);

                yield return new AnalogDataSet()
                {
                    Index = i + 1,
                    Name = czazModuleHeaders?.ElementAtOrDefault(i) ?? $"Pomiar {i+1}",
                    Phase = "1",
                    CicuitComponent = string.Empty,
                    Unit = "A",
                    Multiplier = CZAZSZ_MULTIPLIER,
                    Offset = 0,
                    Skew = new TimeSpan(),
                    Min = positionedData.Min(),
                    Max = positionedData.Max(),
                    Primary = 1,
                    Secondary = 1,
                    Scaling = 'P',
                    RawValues = positionedData,
                };
            }
        }

        /// <summary>
        /// Each byte pair becomes one sample, read big-endian: bytes 0x01, 0x02 give 0x0102 = 258.
        /// A 65536-byte block yields 32768 samples.
        /// </summary>
        private short[] TranslateAnalogData( byte[] data )
        {
            short[] translatedData = new short[data.Length / 2];
            int idx = 0;
            for (int i = 0; i < data.Length; i += 2)
            {
                translatedData[idx++] = Common.Library.Translator.ToInt16(data, i, Common.Library.Endianness.BigEndian);
            }

            return translatedData;
        }

        /// <summary>
        /// Rotates the circular buffer so values[triggerAddress] ends at index offset + 1, using
        /// every input sample once. With 32768 values and trigger 100, the offset is 7168:
        /// positioned[7169] = values[100] forward to positioned[32767] = values[25698], and
        /// positioned[7168] = values[99] back to positioned[0] = values[25699].
        /// </summary>
        private short[] PositionDataWithTriggerAddress( short[] values, int triggerAddress )
        {
            if (triggerAddress < 0 || triggerAddress >= values.Length)
            {
                throw new InvalidDataException($"Invalid trigger address, address = {triggerAddress}");
            }

            short[] positionedData = new short[values.Length];

            // Needs at least NUMBER_OF_VALUES_AFTER_TRIGGER values; a shorter array gives a
            // negative offset and an out-of-range write.
            int offset = values.Length - NUMBER_OF_VALUES_AFTER_TRIGGER;
            int currentAddress = triggerAddress;
            // Starting at 1, this pass fills indexes offset + 1 to the end, 25599 samples from the
            // trigger onward, wrapping from the last value back to 0.
            for (int i = 1; i < NUMBER_OF_VALUES_AFTER_TRIGGER; i++)
            {
                positionedData[offset + i] = values[currentAddress];
                currentAddress = currentAddress >= values.Length - 1 ? 0 : currentAddress + 1;
            }

            // The backward pass starts one sample before the trigger, wraps from 0 to the last
            // index, and fills offset down to 0, the remaining 7169 samples.
            currentAddress = triggerAddress <= 0 ? values.Length - 1 : triggerAddress - 1;
            for (int i = 0; i <= offset; i++)
            {
                positionedData[offset - i] = values[currentAddress];
                currentAddress = currentAddress <= 0 ? values.Length - 1 : currentAddress - 1;
            }

            return positionedData;
        }

        private List<short[]> TranslateBatchBinaryData( byte[] data )
        {
            // Eight output channels of 32768 samples each; the first half of the block feeds
            // channels 0 to 3 and the second half feeds channels 4 to 7.
            var dataList = Enumerable.Range(0,NUMBER_OF_DATASETS_IN_ANALOG_PACKET).Select(x => new short[VALUES_DATA_COUNT]).ToList();
            int idx = 0;

            // Each two-byte step yields one sample for four channels, so 65536 bytes give 32768
            // samples per channel. For example, bytes 0x60 0x06 give channel 3 = 1, channel 2 = 0,
            // channel 1 = 0 and channel 0 = 1.
            for (int i = 0; i < data.Length / 2; i += 2)
            {
                dataList[3][idx] = Convert.ToInt16((data[i] >> 4) == TRUE_VALUE_MASK);
                dataList[2][idx] = Convert.ToInt16((data[i] & 0xf) == TRUE_VALUE_MASK);
                dataList[1][idx] = Convert.ToInt16((data[i + 1] >> 4) == TRUE_VALUE_MASK);
                dataList[0][idx] = Convert.ToInt16((data[i + 1] & 0xf) == TRUE_VALUE_MASK);
                idx++;
            }

            // idx restarts so the second half fills channels 4 to 7 from sample 0.
            idx = 0;
            for (int i = data.Length / 2; i < data.Length; i += 2)
            {
                dataList[7][idx] = Convert.ToInt16((data[i] >> 4) == TRUE_VALUE_MASK);
                dataList[6][idx] = Convert.ToInt16((data[i] & 0xf) == TRUE_VALUE_MASK);
                dataList[5][idx] = Convert.ToInt16((data[i + 1] >> 4) == TRUE_VALUE_MASK);
                dataList[4][idx] = Convert.ToInt16((data[i + 1] & 0xf) == TRUE_VALUE_MASK);
                idx++;
            }

            return dataList;
        }
    }
}
