/*
 * Turns a synthetic analog recording into COMTRADE configuration and data text, then checks both.
 * The checks cover channel counts and names, the sample-rate line and the day-first trigger time.
 * They also check that the data rows are ordered from the device's ring so that sample 100 falls
 * where the trigger places it.
 */
using System;
using System.Globalization;
using System.IO;
using IxvoNix.Core.DataIO.Comtrade;
using IxvoNix.Core.DataIO.Recordings;
using TALMEREN.FileServer.Strategies.Interpreting;
using Xunit;

namespace IxvoNix.Tests.Core
{
    /// <summary>
    /// A downloaded TALMEREN recording turned into COMTRADE files, as the recorder controller does.
    /// </summary>
    public class ComtradeTests
    {
        [Fact]
        public void AnalogRecordingIsWrittenAroundItsTrigger()
        {
            var trigger = new DateTime(2026, 5, 4, 10, 20, 30, 500);
            var signal = new TALMERENSignal { Id = 7, Source = SourceModule.ANALOG, RecorderAdress = 2, StartByte = 100, Time = trigger };
            // Eight channels of 32768 big-endian samples: channel c, sample k holds c * 1000 + k % 1000.
            var raw = new byte[8 * 32768 * 2];
            // Sample i belongs to channel i / 32768 and holds channel * 1000 plus its index mod
            // 1000, stored high byte first. For example, channel 1, sample 100 is 1100, stored as
            // bytes 0x04, 0x4C.
            for (int i = 0; i < raw.Length / 2; i++)
            {
                short value = (short)(i / 32768 * 1000 + i % 32768 % 1000);
                raw[2 * i] = (byte)(value >> 8);
                raw[2 * i + 1] = (byte)value;
            }
            // Only two names are given, so later channels get a generated name, such as "Pomiar 3"
            // for the third.
            var headers = new[] { new ModuleHeadersData(4, 3, new[] { "Prąd L1", "Prąd L2" }) };

            var recording = new TALMERENRecordingDataInterpreter(headers).InterpretData(TALMERENRecording.Create(7, new[] { signal }), new MemoryStream(raw));
            var strategy = new StandardComtradeWriteStrategy();
            var cfg = strategy.CreateConfigurationFileContent(recording).Split("\r\n");
            var dat = strategy.CreateDataFileContent(recording).Split("\r\n");

            // Eight channels in all: eight analog and none digital.
            Assert.Equal("08,08A,00D", cfg[1]);
            Assert.StartsWith("1,Prąd L1,", cfg[2]);
            Assert.StartsWith("3,Pomiar 3,", cfg[4]);
            Assert.Equal("3200,32768", cfg[12]);
            Assert.Equal("04/05/2026,10:20:30.500000", cfg[14]);
            Assert.Equal(32768 + 1, dat.Length);
            // 25600 samples follow the trigger sample, which is sample 100 of the device's ring.
            var row = dat[32768 - 25600 + 1].Split(',');
            // After the sample number and the time, columns 2 and 3 are the first two channels.
            // They hold 100 and 1100, the generator's values for sample 100.
            Assert.Equal(100, double.Parse(row[2], CultureInfo.InvariantCulture));
            Assert.Equal(1100, double.Parse(row[3], CultureInfo.InvariantCulture));
        }
    }
}
