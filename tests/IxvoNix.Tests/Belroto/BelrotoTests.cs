/*
 * Exercises the recording viewer's parts. The generator strategy's output is checked for its
 * shape. CZAZSZFileStrategy must save a binary COMTRADE pair and load it back, load a hand-written
 * ASCII pair, and refuse a configuration with no data file. The SD card strategy reads an image
 * built byte by byte in the test. BelrotoViewModel's display commands show, recolour and hide
 * plots up to their limit. xUnit builds a new instance for every test, so each test gets its own
 * temporary directory, removed by Dispose. Toggle turns the command's pool-thread work into an
 * awaitable step by listening for the view model's plot events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Belroto;
using IxvoNix.Belroto.Strategies.CZAZSZ;
using IxvoNix.Core.DataIO.Recordings;
using OxyPlot;
using OxyPlot.Series;
using Xunit;

namespace IxvoNix.Tests.Belroto
{
    /// <summary>
    /// The recording viewer's jobs through the strategies BelrotoViewModel calls (its file dialogs
    /// and dispatcher are WPF) and through its display commands.
    /// </summary>
    public class BelrotoTests : IDisposable
    {
        /// <summary>
        /// Created once per test instance; Dispose deletes it with its contents, so files from one
        /// test never reach another.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory("belroto").FullName;

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public async Task GeneratedRecordingsHoldEightSineAndFourBinaryChannels()
        {
            var recordings = await new CZAZSZGeneratorStrategy().GenerateData();

            Assert.Equal(5, recordings.Count);
            foreach (var recording in recordings)
            {
                Assert.Equal(8, recording.AnalogChannels.Length);
                Assert.Equal(4, recording.DigitalChannels.Length);
                // Each analog channel holds ushort.MaxValue, that is 65535, samples.
                Assert.All(recording.AnalogChannels, c => Assert.Equal(ushort.MaxValue, c.RawValues.Length));
                // Amplitudes are 230..460: read in the generator's byte order, the samples stay within it.
                Assert.All(recording.AnalogChannels, c => Assert.InRange(c.RawValues.Max(v => Math.Abs((int)v)), 200, 460));
                // The sorted distinct values being exactly 0 and 1 means every binary channel
                // takes both states and nothing else.
                Assert.All(recording.DigitalChannels, c => Assert.Equal(new short[] { 0, 1 }, c.RawValues.Distinct().OrderBy(v => v)));
                Assert.Equal("Sygnał binarny 1", recording.DigitalChannels[0].Name);
            }
        }

        [Fact]
        public async Task GeneratedRecordingSavedAsBinaryComtradeLoadsBackTheSame()
        {
            var recording = (await new CZAZSZGeneratorStrategy().GenerateData())[0];
            var strategy = new CZAZSZFileStrategy();
            var cfg = Path.Combine(_dir, "rec.CFG");

            // The progress callback is ignored; only the success flag and the files matter here.
            Assert.True(await strategy.SaveToFile(recording, cfg, _ => { }));
            var lines = File.ReadAllLines(cfg);
            Assert.Equal(",33,1999", lines[0]);
            // Twelve channels in all: the eight analog (08A) and four binary (04D) channels of the
            // generated recording.
            Assert.Equal("12,08A,04D", lines[1]);
            Assert.Matches("^1,Sygnał analogowy 1,,,kA,0.01,0,0,-?[0-9]+,[0-9]+,0,0,P$", lines[2]);
            // Index 10 is the first line after the two header lines and the eight analog channel
            // lines, so it describes the first binary channel.
            Assert.Equal("1,Sygnał binarny 1,L1,,0", lines[10]);
            Assert.Contains("BINARY", lines);
            // 8 bytes of number and time, 8 analog words and one word for the 4 binary channels.
            Assert.Equal(ushort.MaxValue * 26L, new FileInfo(Path.Combine(_dir, "rec.DAT")).Length);

            // Loading is given only the CFG path; the matching rec.DAT beside it supplies the
            // samples.
            var loaded = await strategy.LoadFromFile(cfg, _ => { });
            Assert.Equal(recording.AnalogChannels.Select(c => c.Name), loaded.AnalogChannels.Select(c => c.Name));
            Assert.Equal(recording.DigitalChannels.Select(c => c.Name), loaded.DigitalChannels.Select(c => c.Name));
            for (int i = 0; i < 8; i++)
                Assert.Equal(recording.AnalogChannels[i].RawValues, loaded.AnalogChannels[i].RawValues);
            for (int i = 0; i < 4; i++)
                Assert.Equal(recording.DigitalChannels[i].RawValues, loaded.DigitalChannels[i].RawValues);
            // The CFG keeps the times to the microsecond.
            Assert.Equal(recording.StartTime.Ticks / 10, loaded.StartTime.Ticks / 10);
            Assert.Equal(recording.TriggerTime.Ticks / 10, loaded.TriggerTime.Ticks / 10);
        }

        [Fact]
        public async Task AsciiComtradePairLoads()
        {
            var cfg = Path.Combine(_dir, "ascii.CFG");
            File.WriteAllText(cfg, string.Join("\r\n",
                "Stacja,7,1999", "3,2A,1D",
                "1,IL1,L1,,A,0.5,0,0,-100,100,1,1,P", "2,UL1,L1,,V,0.1,0,0,-1000,1000,100,1,S",
                "1,Wyłącznik,,,0",
                "50", "1", "4000,4", "04/05/2026,10:20:30.000100", "04/05/2026,10:20:30.000600", "ASCII", "1") + "\r\n");
            // Each row holds the sample number, the time, IL1, UL1 and the breaker state, in the
            // order the CFG declares them.
            File.WriteAllText(Path.Combine(_dir, "ascii.DAT"), "1,0,10,-100,0\r\n2,1000,20,-200,1\r\n3,2000,30,-300,1\r\n4,3000,40,-400,0\r\n");

            var recording = await new CZAZSZFileStrategy().LoadFromFile(cfg, _ => { });

            Assert.Equal("Stacja", recording.StationName);
            Assert.Equal(new[] { "IL1", "UL1" }, recording.AnalogChannels.Select(c => c.Name));
            Assert.Equal(new short[] { 10, 20, 30, 40 }, recording.AnalogChannels[0].RawValues);
            Assert.Equal(new short[] { -100, -200, -300, -400 }, recording.AnalogChannels[1].RawValues);
            Assert.Equal(0.1, recording.AnalogChannels[1].Multiplier);
            Assert.Equal("Wyłącznik", recording.DigitalChannels[0].Name);
            Assert.Equal(new short[] { 0, 1, 1, 0 }, recording.DigitalChannels[0].RawValues);
            // 10:20:30.000600 in the CFG is 0 ms and 600 µs, the last two constructor arguments.
            Assert.Equal(new DateTime(2026, 5, 4, 10, 20, 30, 0, 600), recording.TriggerTime);
            // 2 agrees with the 500 µs between the CFG's start and trigger times at 4000 samples
            // per second.
            Assert.Equal(2, recording.TriggerAddress);
        }

        [Fact]
        public async Task ConfigurationWithoutItsDataFileIsRefused()
        {
            var cfg = Path.Combine(_dir, "alone.CFG");
            // The CFG is written alone, with no alone.DAT beside it.
            File.WriteAllText(cfg, "x,1,1999\r\n");

            await Assert.ThrowsAsync<ArgumentException>(() => new CZAZSZFileStrategy().LoadFromFile(cfg, _ => { }));
        }

        [Fact]
        public async Task SdCardImageGivesOneRecordingPerEventAndSavesWithoutBinaryChannels()
        {
            // Information blocks from sector 128: a count, then the measurements; two modules
            // recorded one event, the third measurement is a later one. All point at the same eight
            // rings from sector 256, where ring j holds j * 1000 + k % 1000 at place k; the trigger
            // is at place 3200.
            var image = new byte[256 * 512 + 8 * 65536];
            var start = new DateTime(2026, 5, 4, 10, 20, 30);
            // The first byte of sector 128 holds the number of measurements that follow.
            image[128 * 512] = 3;
            for (int m = 1; m <= 3; m++)
            {
                // Measurement m's block is the m-th sector after sector 128.
                int block = (128 + m) * 512;
                TALMERENUtils.ParseTalmerenDateTime(start.AddSeconds(m == 3 ? 60 : 0)).Take(8).ToArray().CopyTo(image, block + 7);
                BitConverter.GetBytes((ushort)m).CopyTo(image, block);
                BitConverter.GetBytes(256u).CopyTo(image, block + 2);
                BitConverter.GetBytes((ushort)3200).CopyTo(image, block + 6);
                // Measurements 1 and 2 share a time, but this value differs for them (0 and 1),
                // which is how two modules record the same event.
                BitConverter.GetBytes((ushort)(m - 1)).CopyTo(image, block + 20);
            }
            for (int j = 0; j < 8; j++)
                for (int k = 0; k < 32768; k++)
                    BitConverter.GetBytes((short)(j * 1000 + k % 1000)).CopyTo(image, 256 * 512 + j * 65536 + 2 * k);
            var path = Path.Combine(_dir, "card.img");
            File.WriteAllBytes(path, image);

            var recordings = await new CZAZSZSDCardStrategy().LoadAsync(path);

            // The first two measurements share a time and become one recording of 16 channels; the
            // third, 60 s later, becomes one of 8.
            Assert.Equal(2, recordings.Count);
            Assert.Equal(16, recordings[0].AnalogChannels.Length);
            Assert.Equal(8, recordings[1].AnalogChannels.Length);
            // The trigger sample comes 25599 samples before the end, the one before it next to it.
            Assert.Equal(3200, recordings[1].AnalogChannels[3].RawValues[32768 - 25599]);
            Assert.Equal(3199, recordings[1].AnalogChannels[3].RawValues[32768 - 25600]);
            Assert.Equal(start.AddSeconds(61), recordings[1].TriggerTime);
            Assert.All(recordings[1].AnalogChannels, c => Assert.Equal(0.0, c.Offset));

            Assert.True(await new CZAZSZFileStrategy().SaveToFile(recordings[1], Path.Combine(_dir, "card.CFG"), _ => { }));
            // A recording from the card has no binary channels, so the header counts 8 analog and
            // 0 binary.
            Assert.Equal("08,08A,00D", File.ReadAllLines(Path.Combine(_dir, "card.CFG"))[1]);
        }

        [Fact]
        public async Task EmptyCardImageGivesNoRecordings()
        {
            var path = Path.Combine(_dir, "empty.img");
            // A zero-byte image has no information block, so no recording comes out.
            File.WriteAllBytes(path, new byte[0]);

            Assert.Empty(await new CZAZSZSDCardStrategy().LoadAsync(path));
        }

        [Fact]
        public async Task DataSetIsShownRecolouredAndHidden()
        {
            var recording = (await new CZAZSZGeneratorStrategy().GenerateData())[0];
            var viewModel = new BelrotoViewModel { Recordings = new List<Recording> { recording } };
            var analog = recording.AnalogChannels[2];
            var digital = recording.DigitalChannels[1];

            await Toggle(viewModel, analog);
            await Toggle(viewModel, digital);
            // One analog set makes one sine plot and one binary set makes one square plot.
            var plot = Assert.Single(viewModel.SinusPlots);
            Assert.Single(viewModel.SquarePlots);
            Assert.True(analog.IsDisplayed);
            var series = Assert.IsType<LineSeries>(plot.Series[0]);
            // Each point's Y is the raw sample times the channel's multiplier, compared to six
            // decimal places.
            Assert.Equal(analog.RawValues[10] * analog.Multiplier, series.Points[10].Y, 6);
            Assert.Equal("kA", plot.GetAxis("ValueAxis").Unit);

            analog.DataSetColor.PlotColor = OxyColors.Red;
            // The command applies DataSetColor.PlotColor to the series already drawn, so no new
            // plot is built.
            viewModel.ChangeColorCommand.Execute(analog);
            Assert.Equal(OxyColors.Red, series.Color);

            // Toggling a shown set again hides it and empties the sine plots.
            await Toggle(viewModel, analog);
            Assert.Empty(viewModel.SinusPlots);
            Assert.False(analog.IsDisplayed);
            // Choosing a recording clears what is shown.
            viewModel.SelectedRecording = recording;
            Assert.Empty(viewModel.SquarePlots);
            Assert.False(digital.IsDisplayed);
        }

        [Fact]
        public async Task SetRefusedAtThePlotLimitIsShownOnceAPlotIsHidden()
        {
            var recordings = await new CZAZSZGeneratorStrategy().GenerateData();
            var viewModel = new BelrotoViewModel { Recordings = recordings };
            // The first recording's eight analog sets fill the plot limit.
            foreach (var set in recordings[0].AnalogChannels)
                await Toggle(viewModel, set);
            var ninth = recordings[1].AnalogChannels[0];

            // Toggle returns only once PlotsListChanged or PlotsListEmpty fires, so this test
            // needs a refused set to raise one of them; otherwise the 30 s wait throws.
            await Toggle(viewModel, ninth);
            Assert.Equal(8, viewModel.SinusPlots.Count);
            Assert.False(ninth.IsDisplayed);

            // Hiding one of the eight frees a place, so the same ninth set is then shown and the
            // count stays 8.
            await Toggle(viewModel, recordings[0].AnalogChannels[0]);
            await Toggle(viewModel, ninth);
            Assert.True(ninth.IsDisplayed);
            Assert.Equal(8, viewModel.SinusPlots.Count);
        }

        /// <summary>
        /// Runs DisplayDataCommand (which works on a pool thread) and waits for the plot list to change.
        /// </summary>
        private static async Task Toggle(BelrotoViewModel viewModel, DataSet set)
        {
            // RunContinuationsAsynchronously keeps the test's continuation from running inline on
            // the thread that raises the event inside the command.
            var changed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // TrySetResult lets both events, or repeated ones, fire without an exception; only the
            // first completes the task.
            EventHandler handler = (sender, e) => changed.TrySetResult(true);
            viewModel.PlotsListChanged += handler;
            viewModel.PlotsListEmpty += handler;
            // The handlers are attached before Execute, so an event raised at once is not missed.
            viewModel.DisplayDataCommand.Execute(set);
            await changed.Task.WaitAsync(TimeSpan.FromSeconds(30));
            // Detaching keeps a later Toggle on the same view model from reaching a task that is
            // already complete.
            viewModel.PlotsListChanged -= handler;
            viewModel.PlotsListEmpty -= handler;
        }
    }
}
