/*
 * Drives a device recorder over the configuration object's connection. It reads per-signal info
 * records from numbered sectors, groups them into recordings by timestamp, downloads raw sector
 * data for a recording or a single sector, and writes recordings out as COMTRADE configuration and
 * data files. Every exchange is a confirmed sector-select order followed by one or more read
 * questions, and each reply carries 128 data bytes after a 7-byte prefix. The command handlers
 * wrap the private Internal methods, set IsTaskRunning, block observers on the top MLG view model
 * while they run, and report status and progress. CancelCurrentTask cancels through the shared
 * _currentTaskCts.
 */
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Models;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.Core.ConcreteModels.NAD;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.Comtrade;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.DataIO.Recordings;
using IxvoNix.Core.Data;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Service.Models;
using IxvoNix.ViewModels.Recorders.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TALMEREN.FileServer.Strategies.Interpreting;

namespace IxvoNix.ViewModels.Recorders.Controllers
{
    public class TALMERENRecorderController : ObservableModel, IRecorderController
    {
        /// <summary>
        /// Sector 0 is read for the newest signal's info record. Older info records are read from
        /// sectors counting down from that record's Id, wrapped into 1..MAX_SECTOR_INDEX by
        /// KeepIndexInRange.
        /// </summary>
        private const int LAST_RECORDING_SECTOR_NUMBER = 0;
        private const int MAX_SECTOR_INDEX = 895;
        /// <summary>
        /// Byte offset in the 0x0E question frame. ReadRecordingData overwrites it with the chunk
        /// number 0..3 before each read.
        /// </summary>
        private const int COMMAND_NUM_POSITION = 4;
        /// <summary>
        /// Four reply frames of 128 data bytes make up one 512-byte sector, which is why
        /// ReadRecordingData asks for chunks 0 to 3.
        /// </summary>
        private const int DATA_BYTES_IN_FRAME = 128;
        private const int DATA_BYTES_IN_SECTOR = 512;
        /// <summary>
        /// A 512-byte sector splits into exactly 32 pages of 16 bytes for SectorDataPages, so every
        /// page is full.
        /// </summary>
        private const int BYTES_PER_PAGE_IN_SECTOR_DATA = 16;
        /// <summary>
        /// Sectors fetched per signal: 2048 for signals whose source is CZAZSZ and 1024 otherwise.
        /// A standard set is 1024 × 512 = 524288 bytes.
        /// </summary>
        private const int SECTORS_IN_STANDARD_SET = 1024;
        private const int SECTORS_IN_ZSZ_SET = 2048;
        /// <summary>
        /// Order codes are cast to ORDER_TYPE. Code 146 serves both the write-pointer reset (order
        /// number 255) and the sector selection in CreateAskForSector (order number 0).
        /// </summary>
        private const int RECORDER_MANUAL_START_ORDER = 147;
        private const int RECORDER_WRITE_POINTER_RESET_ORDER = 146;
        private const int RECORDER_WRITE_POINTER_RESET_ORDER_NUM = 255;
        /// <summary>
        /// Question code, cast to QUESTION_TYPE, that reads back data from the sector most recently
        /// selected.
        /// </summary>
        private const int REQ_TALMEREN_SECTOR_DATA = 0x0E;

        public IList<Recording> RecorderFiles
        {
            get => recorderFiles;
            set => SetProperty(ref recorderFiles, value);
        }

        public Recording SelectedRecording
        {
            get => selectedRecording;
            set => SetProperty(ref selectedRecording, value);
        }

        /// <summary>
        /// Percentage 0..100 supplied by OperationProgress; it is reset to 0 when the progress
        /// object is disposed.
        /// </summary>
        public double RecorderDownloadProgress
        {
            get => recorderDownloadProgress;
            set => SetProperty(ref recorderDownloadProgress, value);
        }

        public MemoryInfo[] SectorDataPages
        {
            get => sectorDataPages;
            set => SetProperty(ref sectorDataPages, value);
        }

        public bool IsTaskRunning
        {
            get => isTaskRunning;
            set => SetProperty(ref isTaskRunning, value);
        }

        /// <summary>
        /// Set from the remaining-seconds estimate that OperationProgress computes, not from the
        /// time already passed.
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get => elapsedTime;
            set => SetProperty(ref elapsedTime, value);
        }

        public AsyncRelayCommand DownloadRecordingsInfoCommand { get; }
        public AsyncRelayCommand RemoveLastRecorderFileCommand { get; }
        public AsyncRelayCommand DownloadLastRecordingCommand { get; }
        public AsyncRelayCommand ResetWriteSectorPointerCommand { get; }
        public AsyncRelayCommand StartRecorderManuallyCommand { get; }
        public RelayCommand CancelCurrentTaskCommand { get; }
        public ParameterizedAsyncRelayCommand<int> DownloadSectorDataCommand { get; }
        public ParameterizedAsyncRelayCommand<Recording> DownloadSelectedRecorderFileCommand { get; }
        public ParameterizedAsyncRelayCommand<TALMERENSignal> DownloadSelectedSignalCommand { get; }

        private IList<Recording> recorderFiles;
        private Recording selectedRecording;
        private double recorderDownloadProgress;
        private MemoryInfo[] sectorDataPages;
        private bool isTaskRunning;
        private TimeSpan elapsedTime;

        private readonly ConfigurationObject _confObj;
        private readonly ModuleBaseViewModel _viewModel;
        /// <summary>
        /// Replaced at the start of each cancellable download; CancelCurrentTask acts on whichever
        /// source was created last.
        /// </summary>
        private CancellationTokenSource _currentTaskCts;

        /// <summary>
        /// Resolved from the view-model hierarchy on each access. Each download calls
        /// ToggleBlockObservers on it with true inside its try and with false in its finally, so
        /// blocking is lifted even when the download throws.
        /// </summary>
        private MLGViewModel _viewModelTop => _viewModel.GetHierarchyTop() as MLGViewModel;

        public TALMERENRecorderController(ModuleBaseViewModel viewModel)
        {
            // Only ZSZ_MLG and NAD_Model configuration objects are accepted. CreateModulesHeaders
            // relies on this when it picks the header layout.
            if (!(viewModel.ConfObj is ZSZ_MLG) && !(viewModel.ConfObj is NAD_Model))
            {
                throw new ArgumentException($"Input object was not of type {nameof(ZSZ_MLG)}");
            }

            _confObj = viewModel.ConfObj;
            _viewModel = viewModel;
            // Starts as an empty list, so bindings and the search in DownloadSelectedSignal see a
            // list rather than null.
            RecorderFiles = Array.Empty<TALMERENRecording>();
            DownloadRecordingsInfoCommand = new AsyncRelayCommand(DownloadRecordingsInfo);
            RemoveLastRecorderFileCommand = new AsyncRelayCommand(RemoveLastRecorderFile);
            // The lambda calls the method with its optional filePath left as null, so the save
            // dialog is shown.
            DownloadLastRecordingCommand = new AsyncRelayCommand(() => DownloadLastRecording());
            ResetWriteSectorPointerCommand = new AsyncRelayCommand(ResetWriteSectorPointer);
            StartRecorderManuallyCommand = new AsyncRelayCommand(StartRecorderManually);
            CancelCurrentTaskCommand = new RelayCommand(CancelCurrentTask);
            DownloadSectorDataCommand = new ParameterizedAsyncRelayCommand<int>(DownloadSectorData);
            // Same wrapping as above: filePath stays null and the user picks the target file.
            DownloadSelectedRecorderFileCommand = new ParameterizedAsyncRelayCommand<Recording>(x => DownloadSelectedRecorderFile(x));
            DownloadSelectedSignalCommand = new ParameterizedAsyncRelayCommand<TALMERENSignal>(DownloadSelectedSignal);
        }

        private void ChangeProgressInView(double value, int seconds)
        {
            RecorderDownloadProgress = value;
            // seconds comes from OperationProgress as the estimated time left.
            ElapsedTime = TimeSpan.FromSeconds(seconds);
        }

        private async Task StartRecorderManually()
        {
            // CanWrite is checked first; when it fails, no frame is built and only a status error
            // is shown.
            if (await _confObj.CanWrite())
            {
                // The frame carries a 22-byte zero payload and order number 0. The exchange counts
                // as success only when TALMERENUtils.IsConfirmationFrame accepts the reply.
                byte[] order = _confObj.Connection.CreateFrame(
                    new byte[22],
                    (ORDER_TYPE)RECORDER_MANUAL_START_ORDER,
                    0,
                    0);

                bool confirmation = await _confObj.Connection.ExchangeWriteAsync(order, TALMERENUtils.IsConfirmationFrame);

                if (!confirmation)
                {
                    Reporter.StatusError(UserMessages.ReporterTriggerFailedNoResponse);
                }
                else
                {
                    Reporter.Status(APPLICATION_STATUS.NORMAL,
                        UserMessages.RecorderTriggerSuccessfull);
                }
            }
            else
            {
                Reporter.StatusError("Brak połączenia z urządzeniem");
            }
        }

        private async Task ResetWriteSectorPointer()
        {
            if (await _confObj.CanWrite())
            {
                // Same frame layout as the manual start, but with the reset order code and order
                // number 255. CreateAskForSector uses the same order code with number 0 and a
                // sector number in the payload.
                byte[] order = _confObj.Connection.CreateFrame(
                    new byte[22],
                    (ORDER_TYPE)RECORDER_WRITE_POINTER_RESET_ORDER,
                    RECORDER_WRITE_POINTER_RESET_ORDER_NUM,
                    0);

                bool confirmation = await _confObj.Connection.ExchangeWriteAsync(order, TALMERENUtils.IsConfirmationFrame);

                if (!confirmation)
                {
                    Reporter.StatusError(UserMessages.ResetPointerFailedNoResponse);
                }
                else
                {
                    Reporter.Status(APPLICATION_STATUS.NORMAL,
                        UserMessages.ResetPointerSuccessfull);
                }
            }
            else
            {
                Reporter.StatusError("Brak połączenia z urządzeniem");
            }
        }

        private async Task DownloadSelectedSignal(TALMERENSignal signal)
        {
            // The cast assumes RecorderFiles holds only TALMERENRecording items, as the
            // constructor and DownloadRecordingsInfo provide. The first recording whose Signals
            // contains the signal is taken.
            var recording = RecorderFiles.Cast<TALMERENRecording>().FirstOrDefault(x => x.Signals.Contains(signal));
            if (recording != null)
            {
                // A one-signal copy keeps the parent's Id. The download then fetches only this
                // signal's sectors, and the COMTRADE writer receives that single signal.
                TALMERENRecording newRec = TALMERENRecording.Create((int)recording.Id, new[] { signal });
                await DownloadSelectedRecorderFile(newRec);
            }
            else
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
            }
        }

        /// <summary>
        /// Writes the newest recording as COMTRADE to filePath, or to the file chosen in the save
        /// dialog when filePath is null.
        /// </summary>
        public async Task DownloadLastRecording(string filePath = null)
        {
            try
            {
                Reporter.Status(APPLICATION_STATUS.BUSY, UserMessages.LastRecordDownloadInProgress);

                IsTaskRunning = true;
                // The token reaches only the info scan; the data download below is given
                // CancellationToken.None. A cancel request is therefore observed while info
                // records are being read.
                _currentTaskCts = new CancellationTokenSource();
                _viewModelTop.ToggleBlockObservers(true);

                // A missing or unreadable info record throws and lands in the generic catch; a
                // null result is still checked below.
                TALMERENRecording selectedRecording = await InternalDownloadLastRecordingInfo(_currentTaskCts.Token);

                if (selectedRecording != null)
                {
                    // Progress target in bytes: each signal's SectorsCount times 512, in the same
                    // units that ReadRecordingData reports per 128-byte chunk.
                    int sectorsToDownload = selectedRecording.Signals.Sum(x => x.SectorsCount * DATA_BYTES_IN_SECTOR);

                    using (var progress = new OperationProgress(ChangeProgressInView, sectorsToDownload))
                    using (var stream = new MemoryStream())
                    {
                        await InternalDownloadSelectedRecording(stream, selectedRecording, progress, CancellationToken.None);

                        // A given filePath skips the dialog. If the dialog is closed without a
                        // path, nothing is written, yet the success status below still runs.
                        if (filePath != null || FileDialogService.SaveRecording(out filePath))
                        {
                            await InternalWriteDownloadedRecordingToComtradeFiles(selectedRecording, stream, filePath);
                        }
                    }
                }

                Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.LastRecordDownloadSuccessfull);
            }
            catch (OperationCanceledException)
            {
                Reporter.StatusError(UserMessages.LastRecordDownloadCancelled);
            }
            catch (Exception e)
            {
                Reporter.LogError("Failed to fetch last recording data.", e);
                Reporter.StatusError(UserMessages.LastRecordDownloadFailed);
            }
            finally
            {
                _viewModelTop.ToggleBlockObservers(false);
                IsTaskRunning = false;
            }
        }

        private async Task DownloadSectorData(int index)
        {
            try
            {
                IsTaskRunning = true;
                _currentTaskCts = new CancellationTokenSource();
                _viewModelTop.ToggleBlockObservers(true);
                //since we only request sectors, this opens up a possibility of calculating constant progress values
                //we know how many bytes were sent and how many we want to receive overall
                using (var progress = new OperationProgress(ChangeProgressInView, DATA_BYTES_IN_SECTOR))
                {
                    // index is sent as the sector number without KeepIndexInRange. SectorDataPages
                    // is replaced only after the whole sector has arrived.
                    SectorDataPages = await InternalDownloadSectorData(index, progress, _currentTaskCts.Token);
                }
            }
            catch (OperationCanceledException)
            {
                Reporter.StatusError(UserMessages.SectorDataDownloadCancelled);
            }
            catch (Exception e)
            {
                Reporter.LogError("Failed to fetch sector data", e);
                Reporter.StatusError(UserMessages.SectorDataDownloadFailed);
            }
            finally
            {
                _viewModelTop.ToggleBlockObservers(false);
                IsTaskRunning = false;
            }
        }

        private async Task DownloadRecordingsInfo()
        {
            try
            {
                Reporter.Status(APPLICATION_STATUS.BUSY, UserMessages.RecordingsInfoDownloadInProgress);

                IsTaskRunning = true;
                _viewModelTop.ToggleBlockObservers(true);

                // Sector 0 yields the newest signal info. Its Id gives the number of older
                // records, unless Overflow is positive, in which case every other info sector is
                // read.
                TALMERENSignal lastRecording = await ReadRecordingInfoOnIndex(LAST_RECORDING_SECTOR_NUMBER);

                if (lastRecording != null)
                {
                    // Example: Id 10 without overflow gives 9 records, read from sectors 9 down to
                    // 1. With overflow the count is 894, one fewer than MAX_SECTOR_INDEX because
                    // the newest record is already known.
                    int infosToDownload = (lastRecording.Overflow > 0
                        ? MAX_SECTOR_INDEX
                        : lastRecording.Id) - 1;

                    using (var progress = new OperationProgress(ChangeProgressInView, infosToDownload))
                    {
                        // Unlike the newest-recording scan, this reads every record regardless of
                        // timestamp and skips null results instead of stopping.
                        var savedRecordings = await InternalDownloadRecordingsInfo(progress, lastRecording.Id, infosToDownload);

                        savedRecordings.Add(lastRecording);

                        // GroupSignalsByTime yields groups newest first, so the selection defaults
                        // to the newest recording.
                        RecorderFiles = GroupSignalsByTime(savedRecordings).ToArray();
                        SelectedRecording = RecorderFiles.FirstOrDefault();

                        Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.RecordingsInfoDownloadSuccessfull);
                    }
                }
                else
                {
                    Reporter.StatusError(UserMessages.RecordingsInfoDownloadFailedBadFormat);
                }
            }
            catch (ConnectionException)
            {
                Reporter.StatusError(UserMessages.RecordingsInfoDownloadFailedNoResponse);
            }
            catch (OperationCanceledException)
            {
                Reporter.StatusError(UserMessages.RecordingsInfoDownloadCancelled);
            }
            finally
            {
                _viewModelTop.ToggleBlockObservers(false);
                IsTaskRunning = false;
            }
        }

        /// <summary>
        /// Writes input as COMTRADE to filePath, or to the file chosen in the save dialog when
        /// filePath is null.
        /// </summary>
        public async Task DownloadSelectedRecorderFile(Recording input, string filePath = null)
        {
            try
            {
                IsTaskRunning = true;
                _currentTaskCts = new CancellationTokenSource();
                _viewModelTop.ToggleBlockObservers(true);

                // If input is not a TALMERENRecording, the cast yields null and the Sum below
                // throws; the generic catch reports that as a failed download.
                var selectedRecording = input as TALMERENRecording;
                int sectorsToDownload = selectedRecording.Signals.Sum(x => x.SectorsCount * DATA_BYTES_IN_SECTOR);

                using (var progress = new OperationProgress(ChangeProgressInView, sectorsToDownload))
                using (var stream = new MemoryStream())
                {
                    await InternalDownloadSelectedRecording(stream, selectedRecording, progress, _currentTaskCts.Token);

                    if (filePath != null || FileDialogService.SaveRecording(out filePath))
                    {
                        // The original input is interpreted; for a single-signal download this is
                        // the one-signal copy built by DownloadSelectedSignal.
                        await InternalWriteDownloadedRecordingToComtradeFiles(input, stream, filePath);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Reporter.StatusError(UserMessages.SelectedRecordingDownloadCancelled);
            }
            catch (Exception e)
            {
                Reporter.StatusError(UserMessages.SelectedRecordingDownloadFailed);
                Reporter.LogError("Failed to download selected recorder file.", e);
            }
            finally
            {
                _viewModelTop.ToggleBlockObservers(false);
                IsTaskRunning = false;
            }
        }

        private async Task InternalWriteDownloadedRecordingToComtradeFiles(Recording input,
                                                                           MemoryStream stream,
                                                                           string filePath)
        {
            // The downloads leave the stream at its end, so it is rewound before each of the two
            // reads.
            stream.Seek(0, SeekOrigin.Begin);

            // The raw downloaded bytes are also copied to RawData.data in the process's working
            // directory before interpretation.
            using (FileStream file = File.OpenWrite("RawData.data"))
            {
                await stream.CopyToAsync(file);
                await file.FlushAsync();
            }

            stream.Seek(0, SeekOrigin.Begin);

            // The interpreter receives one header set per module, in the order
            // CreateModulesHeaders yields them, and turns input's raw sector bytes into a
            // ComtradeRecording.
            ComtradeRecording comtradeRecording = new TALMERENRecordingDataInterpreter(CreateModulesHeaders(_confObj).ToArray())
                .InterpretData(input, stream);

            var comtradeStrategy = new StandardComtradeWriteStrategy();

            string configFileContent = comtradeStrategy.CreateConfigurationFileContent(comtradeRecording);
            string dataFileContent = comtradeStrategy.CreateDataFileContent(comtradeRecording);
            string configFilePath = filePath;
            // COMTRADE keeps configuration and samples in two files with the same base name. The
            // chosen path holds the configuration and its .DAT sibling holds the data, so rec.cfg
            // gives rec.DAT.
            string dataFilePath = Path.ChangeExtension(filePath, ".DAT");

            // FileMode.Create truncates existing files, and FileShare.None keeps other openers out
            // until both writers are disposed.
            using (var configFileWriter = new StreamWriter(File.Open(configFilePath, FileMode.Create, FileAccess.Write, FileShare.None)))
            using (var dataFileWriter = new StreamWriter(File.Open(dataFilePath, FileMode.Create, FileAccess.Write, FileShare.None)))
            {
                await configFileWriter.WriteAsync(configFileContent);
                await dataFileWriter.WriteAsync(dataFileContent);
            }

            // A missing file after writing is turned into an exception, so the caller reports the
            // download as failed.
            if (!File.Exists(configFilePath) || !File.Exists(dataFilePath))
            {
                throw new InvalidOperationException("Files have not been created correctly");
            }
        }

        private IEnumerable<ModuleHeadersData> CreateModulesHeaders(ConfigurationObject confObj)
        {
            // A ZSZ's fixed channel headers come first with address 0, followed by one header set
            // per module that has tracks: the ZSZ's children, or the NAD itself.
            if (confObj is ZSZ_MLG)
                yield return CreateConstantHeadersDataForZSZ();

            foreach (var track in confObj.Children.With(confObj).OfType<IHasTracks>())
            {
                // Each track contributes its Header, or its Name when the header is null or empty,
                // in GetTracks order.
                var headers = track.GetTracks()
                                  .Select(x => !string.IsNullOrEmpty(x.Header)
                                         ? x.Header
                                         : x.Name);
                // The module's ID and address travel with its headers; the fixed ZSZ set uses
                // address 0 instead.
                yield return new ModuleHeadersData(track.ID, (int)track.Address, headers);
            }
        }

        private ModuleHeadersData CreateConstantHeadersDataForZSZ()
        {
            var ConstantHeader = new String[] { "Prąd różnicowy S1 L1",
                                                "Prąd różnicowy S1 L2",
                                                "Prąd różnicowy S1 L3",
                                                "Prąd różnicowy S1 LN",
                                                "Prąd różnicowy SUM L1",
                                                "Prąd różnicowy SUM L2",
                                                "Prąd różnicowy SUM L3",
                                                "Prąd różnicowy SUM LN",
                                                "Prąd różnicowy S2 L1",
                                                "Prąd różnicowy S2 L2",
                                                "Prąd różnicowy S2 L3",
                                                "Prąd różnicowy S2 LN",
                                                "Prąd różnicowy noCB L1",
                                                "Prąd różnicowy noCB L2",
                                                "Prąd różnicowy noCB L3",
                                                "Prąd różnicowy noCB LN"};


            // Sixteen fixed channel labels under the configuration object's own ID and address 0.
            return new ModuleHeadersData(_confObj.ID, 0, ConstantHeader);
        }

        private Task RemoveLastRecorderFile()
        {
            throw new NotSupportedException();
        }

        private void CancelCurrentTask()
        {
            // Cancellation is requested only while a download is marked running.
            // DownloadRecordingsInfo neither creates a new source nor takes a token.
            if (IsTaskRunning)
            {
                _currentTaskCts.TryCancel();
            }
        }

        private async Task<TALMERENRecording> InternalDownloadLastRecordingInfo(CancellationToken ct)
        {
            TALMERENSignal lastRecording = await ReadRecordingInfoOnIndex(LAST_RECORDING_SECTOR_NUMBER)
                ?? throw new InvalidDataException("Last recording was empty or device did not respond");

            int infosToDownload = (lastRecording.Overflow > 0 
                ? MAX_SECTOR_INDEX 
                : lastRecording.Id) - 1; //less one because we already know last recording info before trying to check for more

            var signals = new List<TALMERENSignal>() { lastRecording };

            // Walks backwards from the newest record and stops at the first one whose time differs
            // from it by more than 2 seconds, so only the newest recording's signals are
            // collected. A failed read throws instead of being skipped.
            for (int i = 1; i <= infosToDownload; i++)
            {
                ct.ThrowIfCancellationRequested();
                // Example: Id 3 and i = 5 give -2, which is wrapped to 893.
                int sector = KeepIndexInRange((lastRecording?.Id ?? 0) - i);
                var recording = await ReadRecordingInfoOnIndex(sector) ?? throw new InvalidDataException("Recording was empty or device did not respond");

                if (TALMERENRecordingTimeEqualityComparer.Default.Equals(recording.Time, lastRecording.Time))
                {
                    signals.Add(recording);
                }
                else
                {
                    break;
                }
            }

            // The assembled recording gets Id 0, and its signals stay in newest-first read order.
            return TALMERENRecording.Create(0, signals);
        }

        private async Task<List<TALMERENSignal>> InternalDownloadRecordingsInfo(IProgress<int> progress,
                                                                           int recordingId,
                                                                           int infosToDownload)
        {
            // Capacity is preallocated for the expected count; null records are skipped, so fewer
            // may be returned.
            var fetchedRecordings = new List<TALMERENSignal>(infosToDownload);

            for (int i = 1; i <= infosToDownload; i++)
            {
                int sector = KeepIndexInRange(recordingId - i);
                var recording = await ReadRecordingInfoOnIndex(sector);

                if (recording != null)
                {
                    fetchedRecordings.Add(recording);
                }

                // One unit is reported per sector read, including skipped ones, so progress
                // reaches exactly infosToDownload.
                progress.Report(1);
            }

            return fetchedRecordings;
        }

        private async Task<MemoryInfo[]> InternalDownloadSectorData(int index, IProgress<int> progress, CancellationToken ct)
        {
            var data = new List<MemoryInfo>(DATA_BYTES_IN_FRAME);  //one DATA frame size
            var sectorDataContainer = new byte[BYTES_PER_PAGE_IN_SECTOR_DATA];

            int bytesRead = 0;
            int dataIndex = 0;

            using (MemoryStream stream = new MemoryStream())
            {
                // A single sector is read, giving 512 bytes and pages numbered 0..31.
                if (!await ReadRecordingData(stream, index, 1, progress, ct))
                {
                    throw new ConnectionException("Did not receive data from device");
                }

                stream.Seek(0, SeekOrigin.Begin);

                do
                {
                    bytesRead = await stream.ReadAsync(sectorDataContainer, 0, BYTES_PER_PAGE_IN_SECTOR_DATA);
                    if (bytesRead > 0)
                    {
                        // The 16-byte buffer is reused for every read; ToArray copies it, so each
                        // MemoryInfo keeps its own page bytes.
                        data.Add(new MemoryInfo(dataIndex++, sectorDataContainer.ToArray(), MemoryInfo.MEMORY_TYPE.OTHER));
                    }
                }
                while (bytesRead > 0);
            }

            return data.ToArray();
        }

        private async Task InternalDownloadSelectedRecording(MemoryStream stream,
                                                             TALMERENRecording recording,
                                                             IProgress<int> progress,
                                                             CancellationToken ct)
        {
            foreach (var signal in recording.Signals)
            {
                // Each signal's data starts at its StartSector, and the fetch length depends only
                // on the signal's source module.
                int sectorsCount = (signal.Source == SourceModule.CZAZSZ) ? SECTORS_IN_ZSZ_SET : SECTORS_IN_STANDARD_SET;

                // Sectors are appended to the one shared stream, so it holds each signal's sectors
                // back to back in Signals order.
                if (!await ReadRecordingData(stream, (int)signal.StartSector, sectorsCount, progress, ct))
                {
                    throw new ConnectionException("Did not receive data from device");
                }
            }
        }

        private async Task<bool> ReadRecordingData(MemoryStream stream,
                                                   int startSector,
                                                   int sectorsToFetch,
                                                   IProgress<int> progress,
                                                   CancellationToken ct)
        {
            // The question frame is built once and reused; only the chunk byte at
            // COMMAND_NUM_POSITION changes between reads.
            byte[] infoSectorAsk = _confObj.Connection.CreateFrame(null, (QUESTION_TYPE)REQ_TALMEREN_SECTOR_DATA, 0, 0);

            for (int sector = 0; sector < sectorsToFetch; sector++)
            {
                // Each sector is first selected by a confirmed order; a missing confirmation ends
                // the whole fetch with false.
                byte[] order = CreateAskForSector(_confObj.Connection, startSector + sector);
                bool recorderManualStart =
                   await _confObj.Connection.ExchangeWriteAsync(order, TALMERENUtils.IsConfirmationFrame);

                if (recorderManualStart)
                {
                    for (byte datachunk = 0; datachunk < 4; datachunk++)
                    {
                        infoSectorAsk[COMMAND_NUM_POSITION] = datachunk;
                        // Cancellation is checked before every chunk, so a cancel takes effect
                        // within one 128-byte exchange.
                        ct.ThrowIfCancellationRequested();
                        byte[] res = await _confObj.Connection.ExchangeReadAsync(infoSectorAsk, REQUEST_TYPE.READ);

                        //If we received frame with data that is longer then one data frames size, proceed
                        if (res != null && res.Length > DATA_BYTES_IN_FRAME)
                        {
                            // The reply's 7 leading bytes are skipped and the next 128 are
                            // appended. For example, chunk 2 fills bytes 256..383 of that sector's
                            // 512 in the stream.
                            await stream.WriteAsync(res, 7, DATA_BYTES_IN_FRAME);
                            // Progress grows by 128 per chunk, 512 per sector, which matches the
                            // byte targets the callers set.
                            progress.Report(DATA_BYTES_IN_FRAME);
                        }
                        else
                        {
                            Reporter.LogCommunication("Failed to read sector info, did not receive data for 0x0E ask.");
                            // Data already written stays in the stream; callers turn false into a
                            // ConnectionException.
                            return false;
                        }
                    }
                }
                else
                {
                    Reporter.LogCommunication("Failed to read sector info, did not receive confirmation for 0x0E order.");
                    return false;
                }
            }

            return true;
        }

        private async Task<TALMERENSignal> ReadRecordingInfoOnIndex(int index)
        {
            // Selects the info sector with the same confirmed order used for data sectors, then
            // reads a single reply frame as the info record.
            byte[] ask = CreateAskForSector(_confObj.Connection, index);

            bool recorderManualStart =
                 await _confObj.Connection.ExchangeWriteAsync(ask, TALMERENUtils.IsConfirmationFrame);
            if (recorderManualStart)
            {
                byte[] readRes = _confObj.Connection.CreateFrame(null, (QUESTION_TYPE)REQ_TALMEREN_SECTOR_DATA, 0, 0);
                byte[] res = await _confObj.Connection.ExchangeReadAsync(readRes, REQUEST_TYPE.READ);

                if (res != null)
                {
                    var frameData = new byte[DATA_BYTES_IN_FRAME];
                    // Copies the 128 bytes after the 7-byte prefix; a reply shorter than 135 bytes
                    // makes Array.Copy throw ArgumentException.
                    Array.Copy(res, 7, frameData, 0, DATA_BYTES_IN_FRAME);
                    return TALMERENSignal.Create(frameData);
                }
                else
                {
                    Reporter.LogCommunication("Failed to read sector info, did not receive data for 0x0E ask.");
                    // Both failure paths throw ConnectionException, which DownloadRecordingsInfo
                    // reports as a device that did not respond.
                    throw new ConnectionException("Device did not respond");
                }
            }

            //We failed ask command, probably because of response timeout
            Reporter.LogCommunication("Failed to read sector info, did not receive confirmation for 0x0E order.");
            throw new ConnectionException("Device did not respond");
        }

        private IEnumerable<Recording> GroupSignalsByTime(IList<TALMERENSignal> fetchedRecordings)
        {
            // GroupBy first buckets by the comparer's hash, the short date string, so only signals
            // from the same date can share a group. Each signal then joins the group whose key
            // time lies within 2 seconds of its own.
            var groups = fetchedRecordings.GroupBy(x => x.Time, TALMERENRecordingTimeEqualityComparer.Default)
                                         .OrderByDescending(x => x.First().Time.Ticks)
                                         .ToArray();
            // Example: three groups get Ids 3, 2 and 1, newest first.
            int id = groups.Length;

            foreach (var group in groups)
            {
                yield return TALMERENRecording.Create(id--, group.ToArray());
            }
        }

        private int KeepIndexInRange(int index)
        {
            // Wraps by exactly one lap of 895: 0 maps to 895, -1 to 894 and 896 to 1; values in
            // 1..895 pass unchanged.
            if (index <= 0)
                return index + MAX_SECTOR_INDEX;
            else if (index > MAX_SECTOR_INDEX)
                return index - MAX_SECTOR_INDEX;
            else
                return index;
        }

        private byte[] CreateAskForSector(DeviceConnection connection, int sectorNum)
        {
            byte[] sectorArr = new byte[22];
            // The sector number goes big-endian into payload bytes 1..4, leaving byte 0 and bytes
            // 5..21 zero. A negative sectorNum makes Convert.ToUInt32 throw OverflowException.
            Translator.InsertUInt32(Convert.ToUInt32(sectorNum), sectorArr, 1, Endianness.BigEndian);

            return connection.CreateFrame(sectorArr,
                                          (ORDER_TYPE)RECORDER_WRITE_POINTER_RESET_ORDER,
                                          0,
                                          0);
        }

        /// <summary>
        /// Accumulates reported units toward a target and forwards a percentage and a
        /// remaining-time estimate; disposing it clears the view's progress.
        /// </summary>
        private class OperationProgress : IProgress<int>, IDisposable
        {
            private Action<double, int> _update;
            private int _target;
            private double _sum;
            private DateTime? startTime = null;

            public OperationProgress(Action<double, int> update, int targetBytes)
            {
                _update = update;
                _target = targetBytes;
                _sum = 0;
            }

            public void Report(int fetchedBytes)
            {
                // The clock starts at the first report, so the first estimate rests on near-zero
                // elapsed time and comes out as about 0.
                startTime = startTime is null ? DateTime.Now : startTime;
                _sum += fetchedBytes;

                // Remaining time scales the elapsed time by units left over units done. Example:
                // target 2048 with 512 done after 2 s gives (1536 × 2) / 512 = 6 seconds.
                var leftSecs = (int)(((_target - _sum) * (DateTime.Now - startTime.Value).TotalSeconds) / _sum);
                // The percentage is clamped to 0..100; for example, 512 of 2048 gives 25.
                _update.Invoke((_sum / _target * 100).LimitToRange(0, 100), leftSecs);
            }

            public void Dispose()
            {
                _update.Invoke(0, 0);
            }
        }

        /// <summary>
        /// Treats two timestamps as equal when they are at most 2 seconds apart. It is used both to
        /// group signals into recordings and to end the newest-recording scan.
        /// </summary>
        private class TALMERENRecordingTimeEqualityComparer : IEqualityComparer<DateTime>
        {
            private const int MAX_DIFFERENCE_SECONDS = 2;

            public static IEqualityComparer<DateTime> Default { get; } = new TALMERENRecordingTimeEqualityComparer();

            public bool Equals(DateTime firstDate, DateTime secondDate)
            {
                return Math.Abs((firstDate - secondDate).TotalSeconds) <= MAX_DIFFERENCE_SECONDS;
            }

            public int GetHashCode(DateTime obj)
            {
                // The hash depends only on the date part, so timestamps a second or two apart on
                // the same date hash alike, which GroupBy needs before it calls Equals.
                return obj.ToShortDateString().GetHashCode();
            }
        }
    }
}
