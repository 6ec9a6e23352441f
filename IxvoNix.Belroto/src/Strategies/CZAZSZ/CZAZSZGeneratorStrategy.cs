/*
 * Produces five synthetic recordings on a thread-pool thread, each with eight sine-based analog
 * channels and four square-wave binary channels. GenerateData wraps the synchronous Generate,
 * which sets each Recording's timing fields from a random trigger address at 3200 samples per
 * second. Generate fills the Packets from the two iterator methods. Those iterators yield one data
 * set at a time, so samples are produced only as the sequences are enumerated.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.DataIO.Recordings;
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
    public class CZAZSZGeneratorStrategy : IGenerator
    {
        private const int SECTOR_SIZE = 512;
        private const int MEASUREMENT_DATA_START_SECTOR = 1024;
        private const int INFORMATION_DATA_START_SECTOR = 128;
        private const int MEASUREMENT_DATA_SECTORS_COUNT = 128;
        private const int BLOCK_SIZE = 16;
        private const int INFORMATION_BLOCK_SIZE = 512;
        private const int NUMBER_OF_MEASUREMENT_CHANNELS = 8;
        private const int CONFIGURATION_START_ADDRESS = 32768;
        private const int CONFIGURATION_END_ADDRESS = 65520;
        private const int MEASUREMENT_DATA_COUNT = 32678;
        private const int IO_HIGH_MASK = 6;
        private const int IO_LOW_MASK = 9;
        private const int MEASUREMENT_FREQUENCY = 3200;
        private const double TIME_BETWEEN_VALUES = 1.0 / (double)MEASUREMENT_FREQUENCY;

        public async Task<List<Recording>> GenerateData()
        {
            // Task.Run moves the CPU-bound generation off the caller's thread, and awaiting it
            // passes any exception from Generate back to the caller.
            return await Task.Run(() => Generate());
        }

        private List<Recording> Generate()
        {
            var recordingsList = new List<Recording>();
            var DateTimeStart = DateTime.Now;
            // The seed is the current millisecond, 0 to 999, so only a thousand different
            // sequences of trigger addresses can occur.
            var random = new Random(DateTime.Now.Millisecond);

            for (int i = 0; i < 5; i++)
            {
                // Next excludes its upper bound, so the address is 0 to 65534; at 3200 Hz an
                // address of 6400 puts the trigger 2 s after DateTimeStart.
                var address = random.Next(0, ushort.MaxValue);
                var triggerTime = DateTimeStart + TimeSpan.FromSeconds(address * TIME_BETWEEN_VALUES);

                // The fixed times are sample counts at 3200 Hz: 2.2396875 s before the trigger is
                // 7167 samples, and the 20.4796875 s span is 65535 samples, matching
                // NumberOfLastSample. NumOfChannels 12 is the 8 analog plus 4 binary sets.
                var recording = new Recording()
                {
                    /* CZAZSZ Info properties */
                    TriggerAddress = address,
                    TriggerTime = triggerTime,
                    StartTime = triggerTime - TimeSpan.FromSeconds(2.2396875),
                    SampleRates = new SampleRateInfo[]
                    {
                        new SampleRateInfo()
                        {
                            SampleRate = MEASUREMENT_FREQUENCY,
                            NumberOfLastSample = ushort.MaxValue
                        }
                    },
                    Frequency = 50,
                    DeviceId = 33,
                    NRates = 1,
                    NumOfAnalogChannels = 8,
                    NumOfDigitalChannels = 4,
                    Span = TimeSpan.FromSeconds(20.4796875),
                    TimeMultiplier = 1.0,
                    Header = $"{i} - {DateTimeStart:yyyy.MM.dd HH:mm:sss}",
                    NumOfChannels = 12,
                    StationName = string.Empty,
                    Packets = new List<Packet>()
                    {
                        new Packet(CreateAnalogDataSets(NUMBER_OF_MEASUREMENT_CHANNELS)), // create measurements data sets
                        new Packet(CreateBinaryDataSets(4)) // create binary data sets
                    }
                };

                recordingsList.Add(recording);
            }

            return recordingsList;
        }

        /// <summary>
        /// Yields count analog sets numbered from 1, each built from a fresh random sine whose
        /// bytes become UInt16.MaxValue samples; Min and Max are taken over those samples.
        /// </summary>
        private IEnumerable<AnalogDataSet> CreateAnalogDataSets(int count)
        {
            // One unseeded Random per call gives each channel its own draws: rand.Next(20, 50)
            // yields 20 to 49, and (NextDouble() + 1) * 230 lies in [230, 460).
            var rand = new Random();

            for (int i = 0; i < count; i++)
            {
                // The sine generator returns bytes, two per sample, high byte first; pairs are read
                // as big-endian shorts, so the loop steps by 2 and gives UInt16.MaxValue samples.
                var data = Generator.Sinus(2u * UInt16.MaxValue, rand.Next(20, 50),((rand.NextDouble() + 1) * 230), 8000);
                // The capacity matches the expected sample count, so the list does not regrow
                // while being filled.
                var list = new List<short>(UInt16.MaxValue);

                for (int j = 0; j < data.Length; j+=2)
                {
                    list.Add(Common.Library.Translator.ToInt16(data, j, Endianness.BigEndian));
                }

                yield return new AnalogDataSet
                {
                    // COMTRADE numbers channels from 1 and needs P or S scaling in the line.
                    Index = i + 1,
                    Scaling = 'P',
                    Name = $"Sygnał analogowy {i + 1}",
                    Max = list.Max(),
                    Min = list.Min(),
                    Multiplier = 0.01,
                    Unit = "kA",
                    RawValues = list.ToArray()
                };
            }
        }

        /// <summary>
        /// Binary sets follow the same pattern: Square gives one value per sample, each copied as a
        /// short, and the sets are numbered from 1 with phase L1 and NormalState false.
        /// </summary>
        private IEnumerable<DigitalDataSet> CreateBinaryDataSets(int count)
        {
            var rand = new Random();

            for (int i = 0; i < count; i++)
            {
                var data = Generator.Square(UInt16.MaxValue, rand.Next(20, 50), 1, 8000);
                var list = new List<short>(UInt16.MaxValue);

                for (int j = 0; j < data.Length; j++)
                {
                    list.Add(data[j]);
                }

                yield return new DigitalDataSet()
                {
                    Name = $"Sygnał binarny {i + 1}",
                    RawValues = list.ToArray(),
                    Phase = "L1",
                    CicuitComponent = "",
                    Index = i + 1,
                    NormalState = false,
                };
            }
        }
    }
}
