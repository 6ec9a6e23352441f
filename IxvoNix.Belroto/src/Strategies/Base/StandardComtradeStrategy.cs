/*
 * Reads and writes disturbance recordings in the COMTRADE layout as a pair of files: a text
 * configuration file and a .DAT data file in the same directory with the same base name. Saving
 * writes the configuration first and writes the binary data file only if that succeeded; each
 * writer logs any exception through Reporter and returns false instead of throwing. Loading checks
 * that both files exist, parses the configuration into a ComtradeHeaderInfo, then reads the data
 * file as ASCII or binary according to the parsed file type. The result is one short array per
 * channel, analog channels first and digital after, which is attached to the header's channels
 * before Recording.CreateFrom builds the recording.
 */
using Common.Library;
using IxvoNix.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxvoNix.Core.DataIO.Recordings;
using IxvoNix.Belroto.Strategies.Models;

namespace IxvoNix.Belroto.Strategies.Base
{
    /// <summary>
    /// Базовый функционал для работы с файлами формата COMTRADE
    /// </summary>
    public class StandardComtradeStrategy : IxvoNix.Belroto.Strategies.Interfaces.IFileStrategy
    {
        #region Constants

        /// <summary>
        /// Every written line ends with CR LF whatever the platform's newline is.
        /// </summary>
        protected const string COMTRADE_LINE_TERMINATION = "\r\n";
        protected const string VALUES_SEPRATOR = ", ";
        protected const string COMTRADE_VERSION = "1999";
        protected const string FILE_TYPE = "BINARY";
        protected const string ASCII_FILE_TYPE = "ASCII";
        protected const string BINARY_FILE_TYPE = "BINARY";
        /// <summary>
        /// Digital states are written and read as 1 or 0.
        /// </summary>
        protected const short DIGITAL_HIGH_STATE_INT = 1;
        protected const short DIGITAL_LOW_STATE_INT = 0;
        protected const short FILLER_VALUE = -32768;

        #endregion

        #region Save

        /// <summary>
        /// Метод, отвечающий за сохранение текущей записи в COMTRADE файл.
        /// </summary>
        /// <param name="configFilePath">Полный путь к выходному файлу конфигурации</param>
        /// <param name="progress">Прогресс</param>
        /// <returns></returns>
        public virtual async Task<bool> SaveToFile(Recording recording, string configFilePath, Action<int> progress)
        {
            // Only the recording is checked here; a null path fails inside the Path calls instead.
            if (recording == null) throw new ArgumentNullException(nameof(recording));
            // The data file name replaces whatever extension the configuration file has with .DAT,
            // so "dir/fault.cfg" and "dir/fault.cff" both pair with "dir/fault.DAT".
            string dataFilePath = Path.Combine(Path.GetDirectoryName(configFilePath), Path.GetFileNameWithoutExtension(configFilePath) + ".DAT");
            // The progress callback is passed to both writers, but only the data writer reports
            // through it.
            bool result = await WriteConfigFileAsync(recording, configFilePath, progress);            
            if (result)
            {
                // A failed configuration write skips this step, so no data file is produced
                // without its configuration.
                result = await WriteDataFileAsync(recording, dataFilePath, progress);                
            }
            return result;
        }

        /// <summary>
        /// Метод, обеспечивающий запись конфигурационного файла COMTRADE
        /// </summary>
        /// <param name="configFilePath">путь к файлу конфигурации</param>
        /// <returns>true, в случае успешной записи </returns>
        protected virtual async Task<bool> WriteConfigFileAsync(Recording recording, string configFilePath, Action<int> progress)
        {
            try
            {
                // An existing file is opened with Truncate so it is emptied rather than appended
                // to; a missing one is created.
                FileMode fileMode = File.Exists(configFilePath) ? FileMode.Truncate : FileMode.CreateNew;
                using (var sw = new StreamWriter(File.Open(configFilePath, fileMode, FileAccess.ReadWrite, FileShare.None)))
                {
                    //StationName, RecordingDeviceId, ComtradeVersion
                    string headerString = string.Format("{0},{1},{2}{3}", recording.StationName, recording.DeviceId, COMTRADE_VERSION, COMTRADE_LINE_TERMINATION);
                    // The header and every later line use the COMTRADE_LINE_TERMINATION ending,
                    // except the channel count line below, which writes CR LF literally.
                    await sw.WriteAsync(headerString);
                    Packet analogPacket = recording.Packets.FirstOrDefault(x => x.Type == DATA_TYPE.ANALOG);
                    // A recording without a binary packet gets an empty packet here, so the
                    // digital count and loop below become 0 and nothing is written for digital
                    // channels.
                    Packet digitalPacket = recording.Packets.FirstOrDefault(x => x.Type == DATA_TYPE.BINARY) ?? new Packet(new DataSet[0]);
                    int totalNumberOfChannels = analogPacket.Sets.Count + digitalPacket.Sets.Count;
                    int numberOfAnalogChannels = analogPacket.Sets.Count;
                    int numberOfDigitalChannels = digitalPacket.Sets.Count;
                    // Counts are padded to two digits, so 5 analog and 3 digital channels give
                    // "08,05A,03D"; counts of 100 or more simply print all their digits.
                    string channelsString = totalNumberOfChannels.ToString("00") + "," + numberOfAnalogChannels.ToString("00") + "A," + numberOfDigitalChannels.ToString("00") + "D\r\n";
                    await sw.WriteAsync(channelsString);

                    // Channel lines are written with no separator between them, so each DataSet's
                    // string form must carry its own line ending.
                    foreach (var analog in analogPacket.Sets)
                    {
                        await sw.WriteAsync(analog.ToString());
                    }
                    foreach (var digital in digitalPacket.Sets)
                    {
                        await sw.WriteAsync(digital.ToString());
                    }

                    await sw.WriteAsync(string.Format("{0}{1}", recording.Frequency, COMTRADE_LINE_TERMINATION));
                    await sw.WriteAsync(string.Format("{0}{1}", recording.NRates, COMTRADE_LINE_TERMINATION));                    

                    // The loop runs NRates times while indexing SampleRates, so SampleRates must
                    // hold at least NRates entries.
                    for (int i = 0; i < recording.NRates; i++)
                    {
                        await sw.WriteAsync(string.Format("{0},", recording.SampleRates[i].SampleRate) +
                            string.Format("{0}{1}", recording.SampleRates[i].NumberOfLastSample, COMTRADE_LINE_TERMINATION));
                    }

                    // The slashes are quoted so they stay literal whatever date separator the
                    // current culture uses; the result is day/month/year followed by time with six
                    // fractional digits.
                    await sw.WriteAsync(recording.StartTime.ToString("dd'/'MM'/'yyyy,HH:mm:ss.ffffff") + COMTRADE_LINE_TERMINATION);
                    await sw.WriteAsync(recording.TriggerTime.ToString("dd'/'MM'/'yyyy,HH:mm:ss.ffffff") + COMTRADE_LINE_TERMINATION);
                    // The file type is always declared binary, matching the binary layout that
                    // WriteDataFileAsync produces.
                    await sw.WriteAsync(BINARY_FILE_TYPE + COMTRADE_LINE_TERMINATION);
                    await sw.WriteAsync(string.Format("{0}{1}", recording.TimeMultiplier, COMTRADE_LINE_TERMINATION));
                }

                return true;
            }
            catch (Exception e)
            {
                // The exception is swallowed after logging; the caller only sees false and
                // SaveToFile then skips the data file.
                Reporter.LogError("Error in " + nameof(StandardComtradeStrategy) + " in method " + nameof(WriteConfigFileAsync), e);
                return false;
            }
        }

        /// <summary>
        /// Метод, обеспечивающий запись файла с данными COMTRADE
        /// </summary>
        /// <param name="dataFilePath">путь к файлу с данными</param>
        /// <returns>true, в случае успешной записи </returns>
        protected virtual async Task<bool> WriteDataFileAsync(Recording recording, string dataFilePath, Action<int> progressReportAction)
        {
            try
            {
                FileMode fileMode = File.Exists(dataFilePath) ? FileMode.Truncate : FileMode.CreateNew;
                // The StreamWriter is only a holder here: the binary writer writes raw bytes
                // straight to its BaseStream.
                using (var writer = new StreamWriter(File.Open(dataFilePath, fileMode, FileAccess.ReadWrite, FileShare.None)))
                {
                    await WriteDataFileBinary(recording, writer, progressReportAction);
                    writer.Close();
                }
                return true;
            }
            catch (Exception exception)
            {
                Reporter.LogError("Error in " + nameof(StandardComtradeStrategy) + " in method " + nameof(WriteDataFileAsync), exception);
                return false;
            }
        }

        private static async Task WriteDataFileAscii(Recording recording, StreamWriter writer, Action<int> progressReportAction)
        {
            int numberOfDataToWrite = recording.SampleRates.FirstOrDefault().NumberOfLastSample;
            ulong microsecondsIncrement = (ulong)Math.Round(1.0 / recording.SampleRates.FirstOrDefault().SampleRate * 1000 * 1000, 0);
            ulong microsecondsTimestamp = 0;
            var analogChannels = recording.AnalogChannels;
            var digitalChannels = recording.DigitalChannels;
            for (int c = 0; c < numberOfDataToWrite; c++)
            {
                await writer.WriteAsync(StringUtils.PrintWithConstantLength(c + 1, 6) + VALUES_SEPRATOR);
                await writer.WriteAsync(StringUtils.PrintWithConstantLength(microsecondsTimestamp, 6) + VALUES_SEPRATOR);
                microsecondsTimestamp += microsecondsIncrement;
                for (int z = 0; z < recording.NumOfAnalogChannels - 1; z++)
                {
                    await writer.WriteAsync(StringUtils.PrintWithConstantLength(analogChannels[z][c], 6) + VALUES_SEPRATOR);
                }
                await writer.WriteAsync(StringUtils.PrintWithConstantLength(analogChannels[recording.NumOfAnalogChannels - 1][c], 6) + (recording.NumOfDigitalChannels > 0 ? VALUES_SEPRATOR : string.Empty));
                for (int z = 0; z < recording.NumOfDigitalChannels - 1; z++)
                {
                    await writer.WriteAsync($"{(digitalChannels[z][c] > 0 ? DIGITAL_HIGH_STATE_INT : DIGITAL_LOW_STATE_INT)}{VALUES_SEPRATOR}");
                }
                await writer.WriteAsync($"{(digitalChannels[recording.NumOfDigitalChannels - 1][c] > 0 ? DIGITAL_HIGH_STATE_INT : DIGITAL_LOW_STATE_INT)}");
                await writer.WriteAsync(COMTRADE_LINE_TERMINATION);

                progressReportAction((int)(0.5f + 100f * c / numberOfDataToWrite));
            }
        }
        /// <summary>
        /// Writes one fixed-size record per sample: a uint sample number starting at 1, a uint
        /// timestamp in microseconds, the raw value of each analog channel, then one ushort per
        /// group of up to 16 digital channels. BitConverter uses the machine's byte order, which is
        /// little-endian on common platforms and is what the binary reader decodes.
        /// </summary>
        private static async Task WriteDataFileBinary(Recording recording, StreamWriter writer, Action<int> progressReportAction)
        {
            // Only the first sample rate entry is used; its rate sets the timestamp step and its
            // last sample number sets the record count.
            double samplingFrequency = recording.SampleRates.FirstOrDefault().SampleRate;
            int numberOfSamples = recording.SampleRates.FirstOrDefault().NumberOfLastSample;

            // The step is one period in whole microseconds: 4000 Hz gives 250, while 3000 Hz gives
            // 333.33, rounded to 333, so the rounding error adds up over many samples.
            uint microsecondsIncrement = (uint)Math.Round(1.0 / samplingFrequency * 1000 * 1000, 0);
            uint microsecondsTimestamp = 0;

            //Binary packs digital channels in WORD stacks = [16 Ch. Stack 0][16 Ch. Stack 1]
            //|---Analog1---|---Analog2---|---Analog3---|...|---AnalogN---|---DigitalStack0---|...|---DigitalStackN---|                     

            byte[] data = new byte[4];
            byte[] microsecondsTimestampBytes = new byte[4];
            byte[] analogDataBytes = new byte[2];
            byte[] digitalDataBytes = new byte[2];


            // Each group produced here becomes one 16-bit word per sample below, channel z of a
            // group landing in bit z % 16.
            var digitalStack = recording.DigitalChannels.Split(16).ToList();
            var analogChannels = recording.AnalogChannels;
            for (int c = 0; c < numberOfSamples; c++) 
            {
                // X0 value
                data = BitConverter.GetBytes((uint)(c + 1));
                // The sample number is written before the timestamp, and the timestamp is advanced
                // only after being written, so the first record carries 0 µs.
                microsecondsTimestampBytes = BitConverter.GetBytes(microsecondsTimestamp);
                await writer.BaseStream.WriteAsync(data, 0, data.Length); await writer.BaseStream.WriteAsync(microsecondsTimestampBytes, 0, microsecondsTimestampBytes.Length);
                microsecondsTimestamp += microsecondsIncrement;
                // Analog values go out in channel order, which the reader relies on when it maps
                // positions back to channels.
                for (int z = 0; z < recording.NumOfAnalogChannels; z++)
                {
                    analogDataBytes = BitConverter.GetBytes(analogChannels[z].RawValues[c]);
                    await writer.BaseStream.WriteAsync(analogDataBytes, 0, analogDataBytes.Length);
                }
                ushort digitalValues = default;
                for (int i = 0; i < digitalStack.Count; i++)
                {
                    // The word is cleared for every group so bits from the previous group never
                    // leak into this one.
                    digitalValues = 0;
                    for (int z = 0; z < digitalStack[i].Length; z++)
                    {
                        // A raw value above zero counts as high; zero and negative values count as
                        // low.
                        BitUtils.ToggleBit(ref digitalValues, z % 16, digitalStack[i][z].RawValues[c] >0);
                    }
                    digitalDataBytes = BitConverter.GetBytes(digitalValues);
                    await writer.BaseStream.WriteAsync(digitalDataBytes, 0, digitalDataBytes.Length);
                }
                // c starts at 0, so the last report is 100 * (n - 1) / n rounded: 10 samples
                // report 0, 10, ... 90 and never 100, while 200 samples round the last step up
                // from 99.5 to 100.
                progressReportAction((int)(0.5f + 100f * c / numberOfSamples));
            }
        }
        #endregion Save 

        #region Load

        /// <summary>
        /// Загрузка записи в формате стандарта COMTRADE
        /// Формат:
        /// <list type="number">
        /// <item>Конфигурационный *.CFG или *.CFF файл, содержит информацию о записи</item>     
        /// <item>Файл *.DAT с непосредственно данными записи</item>
        /// </list>
        /// </summary>
        /// <param name="configFilePath">
        /// Путь к конфигурационному файлу *.CFG или *CFF.
        /// Файл данных будет определен автоматически по расширению *.DAT.
        /// </param>        
        public virtual async Task<Recording> LoadFromFile(string configFilePath, Action<int> progress)
        {
            // A missing file is reported as ArgumentException, not FileNotFoundException, both
            // here and for the data file.
            if (!File.Exists(configFilePath))
            {
                throw new ArgumentException($"Filepath {configFilePath} does not exist");
            }

            // The data file is found the same way SaveToFile names it, so files saved by this
            // class load back as a pair.
            string dataFilePath = Path.Combine(Path.GetDirectoryName(configFilePath), Path.GetFileNameWithoutExtension(configFilePath) + ".DAT");
            if (!File.Exists(dataFilePath))
            {
                throw new ArgumentException($"Could not find corresponding DAT file");
            }

            // The configuration has to be parsed first because the channel counts, sample count
            // and file type it gives drive how the data file is read.
            string configFileContent = await LoadConfigFileContent(configFilePath);            
            ComtradeHeaderInfo loadedInfo = ParseConfigurationData(configFileContent);
            Recording recording = await LoadAndParseMeasurementData(dataFilePath, loadedInfo, progress);
            return recording;
        }

        /// <summary>
        /// Возвращает содержимое файла конфигурации в виде строки
        /// </summary>        
        private async Task<string> LoadConfigFileContent(string configFilePath)
        {
            // The whole configuration file is read into one string and handed to the parser.
            using (StreamReader reader = new StreamReader(File.OpenRead(configFilePath)))
            {
                string fileContentString = await reader.ReadToEndAsync();                
                return fileContentString;
            }
        }

        /// <summary>
        /// Разбирает конфигурационную часть файла COMTRADE
        /// </summary>        
        private ComtradeHeaderInfo ParseConfigurationData(string configFileContent)
        {            
            var loadedInfo = ComtradeHeaderInfo.Parse(configFileContent);
            return loadedInfo;
        }

        /// <summary>
        /// Считывает файл COMTRADE и парсит его.
        /// </summary>        
        private async Task<Recording> LoadAndParseMeasurementData(string dataFilePath, ComtradeHeaderInfo loadedInfo, Action<int> progress)
        {
            // Each returned array is one channel in file order; the first NumOfAnalogChannels
            // arrays go to analog channels and the rest to digital ones, so with 3 analog channels
            // index 4 lands in DigitalChannels[1].
            var values = await LoadValues(dataFilePath, loadedInfo, progress);
            ForEach.Indexed(values, (rawValues, i) =>
            {
                if (i < loadedInfo.NumOfAnalogChannels)
                {
                    loadedInfo.AnalogChannels[i].RawValues = rawValues;
                }
                else
                {
                    loadedInfo.DigitalChannels[i - loadedInfo.NumOfAnalogChannels].RawValues = rawValues;
                }
            });
            // The header object, now carrying raw values, is the source from which the recording
            // is built.
            Recording recording = Recording.CreateFrom(loadedInfo, 0);
            return recording;
        }        

        private async Task<List<short[]>> LoadValues(string dataFilePath, ComtradeHeaderInfo loadedInfo, Action<int> progress)
        {
            // Any file type other than ASCII is read as binary.
            return loadedInfo.FileType == Enums.FILE_TYPE.ASCII ? await ParseAsciiComtradeValues(dataFilePath, loadedInfo, progress) : await ParseBinaryComtradeValues(dataFilePath, loadedInfo, progress);
        }

        /// <summary>
        /// Парсинг COMTRADE в бинарном формате
        /// </summary>
        /// <param name="dataFilePath">Путь к файлу с данными записи КЗ</param>
        /// <param name="loadedInfo">Информация из конфигурационного файла</param>
        /// <param name="progress">Прогресс</param>
        private async Task<List<short[]>> ParseBinaryComtradeValues(string dataFilePath, ComtradeHeaderInfo loadedInfo, Action<int> progress)
        {            
            // As in the writer, the first sample rate's last sample number is taken as the total
            // number of records.
            int numberOfSamples = loadedInfo.SampleRates.FirstOrDefault().NumberOfLastSample;
            // Each binary record is 4 bytes of sample number, 4 bytes of timestamp, 2 bytes per
            // analog channel, and 2 bytes per group of 16 digital channels, a partial group too (as
            // the writer writes them). For example, 20 analog and 20 digital channels give
            // 8 + 40 + 4 = 52 bytes per sample.
            int blockSize = 8 + loadedInfo.NumOfAnalogChannels * 2 + (loadedInfo.NumOfDigitalChannels + 15) / 16 * 2;
            // One buffer is reused for every record, so each record's values are copied out before
            // the next read.
            var dataBuffer = new byte[blockSize];
            using (var reader = File.OpenRead(dataFilePath))
            {
                // The product is computed as long so a large sample count cannot overflow int and
                // slip past the size check; a file longer than needed is accepted and its extra
                // bytes are never read.
                if (numberOfSamples < 0 || loadedInfo.NumOfChannels < 0 || (long)numberOfSamples * blockSize > reader.Length)
                {
                    throw new ArgumentException();
                }
                // One zero-filled array per channel; channels that a record supplies no value for
                // keep 0 for that sample.
                List<short[]> gatheredValues = Enumerable.Range(0, loadedInfo.NumOfChannels).Select(x => new short[numberOfSamples]).ToList();
                for (int i = 0; i < numberOfSamples; i++)
                {
                    // A short read is not retried: any record that does not fill the whole buffer
                    // aborts the load with ArgumentException.
                    int numBytesRead = await reader.ReadAsync(dataBuffer, 0, dataBuffer.Length);
                    if (numBytesRead != blockSize)
                    {
                        throw new ArgumentException();
                    }

                    // The sample number and timestamp in the first 8 bytes are skipped and never
                    // checked.
                    byte[] rawDataSectorAnalog = dataBuffer.Skip(8).Take(loadedInfo.NumOfAnalogChannels * 2).ToArray();
                    short[] parsedDataSectorAnalog = ParseAnalogBinaryComtradeData(rawDataSectorAnalog).ToArray();
                    // Everything after the analog words is read as digital data. Each byte yields
                    // 8 states, bit 0 first, so one 16-bit word gives 16 channels; the unused bits
                    // of a partial group are dropped.
                    byte[] rawDataSectorDigital = dataBuffer.Skip(8 + loadedInfo.NumOfAnalogChannels * 2).ToArray();
                    // Take drops the padding bits of a partial group: 20 digital channels occupy 4
                    // bytes, which decode to 32 states, of which only the first 20 are kept.
                    short[] parsedDataSectorDigital = ParseDigitalBinaryComtradeData(rawDataSectorDigital).Take(loadedInfo.NumOfDigitalChannels).ToArray();
                    short[] parsedDataSector = parsedDataSectorAnalog.Concat(parsedDataSectorDigital).ToArray();
                    // A record cannot yield more values than there are channel arrays; this guards
                    // the indexing below.
                    if (parsedDataSector.Length > gatheredValues.Count)
                    {
                        throw new ArgumentException();
                    }
                    for (int j = 0; j < parsedDataSector.Length; j++)
                    {
                        // Values arrive row by row per sample and are stored column by column, one
                        // array per channel.
                        gatheredValues[j][i] = parsedDataSector[j];
                    }
                    progress((int)(0.5f + 100f * i / numberOfSamples));                    
                }
                // Each channel array is copied before being returned.
                return gatheredValues.Select(x=>x.ToArray()).ToList();
            }
        }


        /// <summary>
        /// Turns the analog slice of one binary record into one signed value per channel, in
        /// channel order.
        /// </summary>
        private IEnumerable<short> ParseAnalogBinaryComtradeData(byte[] rawDataSector)
        {
            for (int i = 0; i < rawDataSector.Length; i += 2)
            {
                // Every 2 bytes form one signed analog value, little-endian as the writer writes
                // them. Because the slice length is NumOfAnalogChannels * 2, an odd leftover byte
                // never occurs here.
                yield return Translator.ToInt16(rawDataSector, i, Endianness.LittleEndian);
            }
        }

        /// <summary>
        /// Unpacks every byte into 8 states, bit 0 first: a byte 0x05 yields 1, 0, 1, 0, 0, 0, 0,
        /// 0.
        /// </summary>
        private IEnumerable<short> ParseDigitalBinaryComtradeData(byte[] rawDataSector)
        {
            for (int byteCount = 0; byteCount < rawDataSector.Length; byteCount++)
            {
                for (int bitCount = 0; bitCount < 8; bitCount++)
                {
                    yield return BitUtils.IsBitSet(rawDataSector[byteCount], bitCount) ? DIGITAL_HIGH_STATE_INT : DIGITAL_LOW_STATE_INT;
                }
            }
        }

        /// <summary>
        /// Парсинг COMTRADE в ASCII формате
        /// </summary>
        /// <param name="dataFilePath">Путь к файлу данных с записью КЗ</param>
        /// <param name="loadedInfo">Информация из конфигурационного файла</param>
        /// <param name="progress">Прогресс</param>
        private async Task<List<short[]>> ParseAsciiComtradeValues(string dataFilePath, ComtradeHeaderInfo loadedInfo, Action<int> progress)
        {
            // The sample count comes from the first sample rate entry, as in the binary reader.
            int numberOfSamples = loadedInfo.SampleRates.FirstOrDefault().NumberOfLastSample;
            int totalNumberOfChannels = loadedInfo.NumOfChannels;
            using (StreamReader reader = new StreamReader(File.OpenRead(dataFilePath)))
            {
                // Every sample needs at least one byte of text, so a sample count larger than the
                // file size cannot be satisfied and is rejected before allocating.
                if (numberOfSamples < 0 || totalNumberOfChannels < 0 || numberOfSamples > reader.BaseStream.Length)
                {
                    throw new ArgumentException();
                }
                List<short[]> gatheredValues = Enumerable.Range(0, totalNumberOfChannels).Select(x => new short[numberOfSamples]).ToList();
                for (int i = 0; i < numberOfSamples; i++)
                {
                    // The file must hold at least one line per sample; running out of lines early
                    // aborts the load, while lines beyond the sample count are ignored.
                    string line = await reader.ReadLineAsync();
                    if (line == null)
                    {
                        throw new ArgumentException();
                    }
                    short[] parsedDataSector = ParseAsciiComtradeDataLine(line).ToArray();
                    // A line with more values than channels is rejected; a line with fewer leaves
                    // the remaining channels at 0 for that sample.
                    if (parsedDataSector.Length > gatheredValues.Count)
                    {
                        throw new ArgumentException();
                    }

                    for (int j = 0; j < parsedDataSector.Length; j++)
                    {
                        gatheredValues[j][i] = parsedDataSector[j];
                    }
                    progress((int)(0.5f + 100f * i / numberOfSamples));
                }

                // Unlike the binary reader, the arrays are returned as built, without copying.
                return gatheredValues;
            }
        }

        /// <summary>
        /// Парсинг COMTRADE в ASCII формат
        /// </summary>
        /// <param name="dataLine">Строка с данными</param>
        /// <returns>Итератор для подгрузки данных (для экономии оперативной памяти)</returns>
        private IEnumerable<short> ParseAsciiComtradeDataLine(string dataLine)
        {
            // Empty entries are removed, so doubled commas and a trailing comma do not create
            // extra values or shift later columns.
            var measurements = dataLine.Trim().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            //Убираем номер выборки и момент времени
            var ct = measurements.Skip(2);
            // Every value after the first two fields is taken in order as the next channel: analog
            // first, then digital.
            foreach (string m in ct)
            {
                if (!string.IsNullOrEmpty(m))
                {
                    // short.Parse accepts only integers in the current culture's format and throws
                    // on values outside -32768..32767, so "40000" or "1.5" makes the whole load
                    // fail.
                    yield return short.Parse(m.Trim());
                }
            }
        }
        #endregion
    }
}
