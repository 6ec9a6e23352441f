/*
 * Shows a device's configuration memory as a grid of MemoryInfo rows, one per byte array of the
 * selected configuration's Basis, and lets the user edit, revert, copy, paste, reset, save and
 * load those rows. Selecting a configuration (the device itself or one of its non-virtual
 * children) rebuilds the grid and a deep-cloned snapshot that row reverts copy from. A fetch
 * builds a FetcherHelper from the selected configuration, asks the host through the injected IO
 * action to read 256 half pages, and rebuilds the grid whenever the helper's Basis changes. A
 * write goes through a helper when the configuration can be written; otherwise the grid data is
 * handed to the configuration's Translate. FetchedAll is set by a fetch and cleared by a selection
 * change, and it decides how rows are typed and how many half pages a write covers.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.ARNT;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.Core.ConcreteModels.Other;
using IxvoNix.Core.Data;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Concrete.Service.Models;
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxvoNix.ViewModels.Delegates;

namespace IxvoNix.ViewModels.Concrete.Service
{
    public class MemoryReadViewModel : ViewModelBase
    {
        #region fields

        private List<MemoryInfo> configurationPages;
        private ModuleBaseViewModel currentlySelected;

        private bool configurationLoaded;

        /// <summary>
        /// True once a fetch has been requested; while true, rebuilt rows keep type OTHER and
        /// writes set the helper's half page count to the row count.
        /// </summary>
        private bool isFetchedAll;
        /// <summary>
        /// Deep clone of the rows as last built from a basis; RowRevert copies from it by index, so
        /// it has to stay in the same order as ConfigurationPages.
        /// </summary>
        private List<MemoryInfo> _configurationPagesCopy;
        /// <summary>
        /// Host callback that carries out the FETCH and WRITE requests this class builds.
        /// </summary>
        private Action<IO_OperationRequest> _requestIoOperationAction;

        /// <summary>
        /// Deep clone of the last copied row, so later edits to the grid leave it unchanged; it is
        /// null until RowCopy runs, and RowPaste does nothing while it is null.
        /// </summary>
        private MemoryInfo _clipBoard;
        /// <summary>
        /// Helper built by the last fetch; online writes reuse it instead of building a new one,
        /// and a selection change drops it.
        /// </summary>
        private ModuleBaseViewModel _memoryFetcherHelper;
        #endregion

        #region properties

        public AsyncRelayCommand RequestFetchEverythingCommand { get; }
        public AsyncRelayCommand RequestWriteEverythingCommand { get; }
        public RelayCommand RowRevertCommand { get; }
        public RelayCommand RowCopyCommand { get; }
        public RelayCommand RowPasteCommand { get; }
        public RelayCommand MemoryResetCommand { get; }

        public AsyncRelayCommand SaveMemoryToFileCommand { get; }
        public AsyncRelayCommand LoadMemoryFromFileCommand { get; }

        public RelayCommand SwitchDisplayMethodCommand { get; }

        public List<MemoryInfo> ConfigurationPages
        {
            get => configurationPages;
            set
            {
                // Any assignment, even of null, marks the configuration as loaded, and this
                // happens before the pages change is raised.
                ConfigurationLoaded = true;
                SetProperty(ref configurationPages, value);
            }
        }

        public ModuleBaseViewModel CurrentlySelected
        {
            get => currentlySelected;
            set
            {
                SetProperty(ref currentlySelected, value);
                // Runs after every set, even one with the same value, so reselecting the current
                // entry still rebuilds the grid.
                HandleCurrentlySelectedChanged();
            }   
        }

        public bool ConfigurationLoaded
        {
            get => configurationLoaded;
            set => SetProperty(ref configurationLoaded, value);
        }

        public bool FetchedAll 
        {
            get => isFetchedAll;
            set => SetProperty(ref isFetchedAll, value);
        }

        public List<ModuleBaseViewModel> CurrentConfigurations { get; set; }

        public MemoryInfo SelectedConfig { get; set; }

        #endregion
        /// <summary>
        /// Only the children are filtered by this; the device itself is always listed.
        /// </summary>
        private readonly Func<ModuleBaseViewModel, bool> isNotVirtual = (x) => !x.ConfObj.IsVirtual;

        public MemoryReadViewModel(ModuleBaseViewModel currentDevice, ModuleBaseViewModel target, Action<IO_OperationRequest> requestIoOperationAction)
        {
            RequestFetchEverythingCommand = new AsyncRelayCommand(PrepareRequestFetchEverything);
            RequestWriteEverythingCommand = new AsyncRelayCommand(PrepareRequestWriteEverything);
            MemoryResetCommand = new RelayCommand(ResetMemory);
            SwitchDisplayMethodCommand = new RelayCommand(SwitchDisplayMethod);

            SaveMemoryToFileCommand = new AsyncRelayCommand(SaveMemoryToFile);
            LoadMemoryFromFileCommand = new AsyncRelayCommand(LoadMemoryFromFile);

            RowRevertCommand = new RelayCommand(RowRevert);
            RowCopyCommand = new RelayCommand(RowCopy);
            RowPasteCommand = new RelayCommand(RowPaste);

            // Lists the device first, followed by its non-virtual children in their existing
            // order.
            var configurations = currentDevice
                .AsEnumerable()
                .Concat(currentDevice.Children.Where(isNotVirtual));

            CurrentConfigurations = configurations.ToList();
            // Falls back to the first entry, the device, when target is not in the list; this
            // assignment already builds the grid and the revert snapshot.
            CurrentlySelected = CurrentConfigurations.Contains(target) ? target : CurrentConfigurations.FirstOrDefault();

            // Creates an empty snapshot only if the selection above left none, for example when
            // the selected Basis was null.
            _configurationPagesCopy = _configurationPagesCopy ?? new List<MemoryInfo>();

            _requestIoOperationAction = requestIoOperationAction;

            _memoryFetcherHelper = null;
        }

        #region command implementations

        private void SwitchDisplayMethod()
        {
            // Assigns a new list that holds the same pages, so the setter runs and the view is
            // notified again.
            ConfigurationPages = new List<MemoryInfo>(ConfigurationPages);
        }

        /// <summary>
        /// resets the memory to 255 for each page but leaves the address
        /// </summary>
        private void ResetMemory()
        {
            foreach (var page in ConfigurationPages)
            {
                // Every page gets a fresh 22-byte array of 0xFF; the page number byte at the start
                // of Data is carried over so the address stays intact.
                byte[] reset = Enumerable.Repeat<byte>(0xFF, 22).ToArray();
                // A null or empty Data array leaves 0xFF in the first byte as well; Data starting
                // with 0x03 becomes 0x03 followed by 21 bytes of 0xFF.
                if (page.Data?.Length > 0)
                    reset[0] = page.Data[0];
                page.Data = reset;
            }

            // The Data arrays were swapped inside the existing objects, so a new list is assigned
            // to push the change to the view.
            ConfigurationPages = new List<MemoryInfo>(ConfigurationPages);
        }

        private void HandleCurrentlySelectedChanged()
        {
            if (CurrentlySelected == null)
                return;

            FetchedAll = false;
            // With the helper dropped, the next online write builds a new one from the new
            // selection.
            _memoryFetcherHelper = null;

            // FetchedAll was just cleared, so the rows built here get the CONFIGURATION or LABELS
            // type.
            WriteBasisToDataGrid(CurrentlySelected.ConfObj.Basis);
        }

        private void RowRevert()
        {
            if (SelectedConfig == null)
                return;

            // FindIndex returns -1 when no row has the selected page number.
            int index = FindIndexOfSelectedRow();
            if (index < 0)
                return;

            // Restores the row as it was when the grid was last built from a basis, so edits and
            // file loads since then are undone.
            ConfigurationPages[index] = _configurationPagesCopy[index].DeepClone<MemoryInfo>();
        }

        private void RowPaste()
        {
            if (SelectedConfig == null || _clipBoard == null)
                return;

            int index = FindIndexOfSelectedRow();
            // A deep clone of the clipboard is placed in the grid, so each pasted row is its own
            // object.
            ConfigurationPages[index] = _clipBoard.DeepClone<MemoryInfo>();
        }

        private void RowCopy()
        {
            if (SelectedConfig == null)
                return;

            int index = FindIndexOfSelectedRow();
            // Copies the row's present content, unsaved edits included.
            _clipBoard = ConfigurationPages[index].DeepClone<MemoryInfo>();
        }

        private int FindIndexOfSelectedRow()
        {
            // Matches by page number rather than by reference, so the selection still resolves
            // after rows have been replaced by clones; the first match wins.
            return ConfigurationPages.FindIndex(x => x.PageNum == SelectedConfig.PageNum);
        }

        private async Task PrepareRequestWriteEverything()
        {
            if(CurrentlySelected != null)
            {
                if (await CurrentlySelected.ConfObj.CanWrite())
                {
                    WriteEverythingOnline();
                } else
                {
                    WriteEverythingOffline();
                }
            }
        }

        private void WriteEverythingOffline()
        {
            // Only the raw Data arrays are passed on, in grid order; row types and page numbers
            // are not.
            var data = ConfigurationPages.Select(x => x.Data).ToList();

            CurrentlySelected.ConfObj.Translate(data);
        }

        private void WriteEverythingOnline()
        {
            // Reuses the helper from the last fetch when there is one.
            ModuleBaseViewModel fetcher = _memoryFetcherHelper ?? ConstructFetcherHelper(CurrentlySelected.ConfObj);

            var data = ConfigurationPages.Select(x => x.Data).ToList();

            FetcherHelper fetcherHelper = (FetcherHelper)fetcher.ConfObj;
            fetcherHelper.WriterBasis = data;

            // After a full fetch, the write covers every row as a configuration half page with no
            // labels, so 256 rows give NumConfigurationHalfPages = 256; otherwise the counts are
            // left as they are.
            if (FetchedAll)
            {
                fetcherHelper.NumConfigurationHalfPages = data.Count;
                fetcherHelper.LabelCount = 0;
            }

            _requestIoOperationAction.Invoke(new IO_OperationRequest(IO_OPERATION.WRITE, fetcher));
        }



        private ModuleBaseViewModel ConstructFetcherHelper(ConfigurationObject inputObject)
        {
            // Basis is deep cloned, so a fetch or write through the helper works on its own copy
            // and not on the object the grid was built from.
            FetcherHelper fetcherHelper = new FetcherHelper(inputObject.Header, inputObject.ID, null)
            {
                FetcherStrategy = inputObject.FetcherStrategy,
                WriterStrategy = inputObject.WriterStrategy,
                ServiceStrategy = inputObject.ServiceStrategy,

                Address = inputObject.Address,
                Basis = ((List<byte[]>)inputObject.Basis.DeepClone())
            };

            // These two types get the multiprocessor fetcher and writer in place of the strategies
            // copied above.
            if (inputObject is ARNT_MLG || inputObject is ZSZ_MLG)
            {
                fetcherHelper.FetcherStrategy = new MultiprocessorDeviceConfigurationFetcher();
                fetcherHelper.WriterStrategy = new MultiprocessorDeviceConfigurationWriter();
            }

            // The helper shares the selected object's connection, uses service access and starts
            // out marked as not in sync.
            fetcherHelper.ChangeConnection(inputObject.Connection);
            fetcherHelper.ChangeAccessLevel(ACCESS_LEVEL.SERVICE);
            fetcherHelper.ChangeState(DEVICE_STATE.NOT_IN_SYNC);

            return new ModuleBaseViewModel(fetcherHelper);

        }
        #endregion


        /// <summary>
        /// Fetches the complete configuration from the device. It is advised not to change the current page while the fetch function is still operating.
        /// </summary>
        /// <returns></returns>
        private async Task PrepareRequestFetchEverything()
        {
            // check if the configuration is supported
            if (CurrentlySelected != null)
            {
                if (await CurrentlySelected.ConfObj.CanFetch())
                {
                    ConfigurationObject target = CurrentlySelected.ConfObj;

                    // A new helper is built for every fetch, and the next online write reuses this
                    // one.
                    _memoryFetcherHelper = ConstructFetcherHelper(target);

                    FetcherHelper fetcherHelper = (FetcherHelper)_memoryFetcherHelper.ConfObj;
                    // Asks for 256 half pages and no labels, so the whole memory is read as plain
                    // pages.
                    fetcherHelper.NumConfigurationHalfPages = 256;
                    fetcherHelper.LabelCount = 0;

                    // Subscribed before the request is sent, so Basis updates during the fetch
                    // reach the grid.
                    fetcherHelper.PropertyChanged += BasisChanged;

                    _requestIoOperationAction.Invoke(new IO_OperationRequest(IO_OPERATION.FETCH, _memoryFetcherHelper));

                    // Set only after the request has been handed to the host.
                    FetchedAll = true;
                }
            }
        }

        /// <summary>
        /// Builds the same helper as an online write, with WriterBasis set to the grid data, but
        /// returns it instead of sending a request; this is the form
        /// SequentialMemoryWriteViewModel's constructor reads.
        /// </summary>
        public FetcherHelper CreateFetcherHelperForCurrentData()
        {
            var fetcher = _memoryFetcherHelper ?? ConstructFetcherHelper(CurrentlySelected.ConfObj);
            var data = ConfigurationPages.Select(x => x.Data).ToList();

            FetcherHelper fetcherHelper = (FetcherHelper)fetcher.ConfObj;
            fetcherHelper.WriterBasis = data;

            if (FetchedAll)
            {
                fetcherHelper.NumConfigurationHalfPages = data.Count;
                fetcherHelper.LabelCount = 0;
            }

            return fetcherHelper;
        }

        private void BasisChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes on the helper are ignored.
            if(e.PropertyName == nameof(FetcherHelper.Basis))
            {
                FetcherHelper helper = sender as FetcherHelper;
                WriteBasisToDataGrid(helper.Basis);
            }
        }

        private void WriteBasisToDataGrid(List<byte[]> basis)
        {
            if (basis == null)
                return;

            List<MemoryInfo> newConfigPages = new List<MemoryInfo>(basis.Count);

            int numConfPages = CurrentlySelected.ConfObj.NumConfigurationHalfPages;

            // Each byte array becomes a row whose page number is its index in basis.
            foreach(var page in basis.Select((data, i) => new MemoryInfo(i, data, MemoryInfo.MEMORY_TYPE.OTHER)))
            {
                newConfigPages.Add(page);
                // Without a full fetch, rows below the selected object's NumConfigurationHalfPages
                // are configuration and the rest are labels, so with 8 half pages rows 0 to 7 are
                // CONFIGURATION and row 8 onward LABELS; after a full fetch every row stays OTHER.
                if (!FetchedAll)
                    page.Type = page.PageNum < numConfPages ? MemoryInfo.MEMORY_TYPE.CONFIGURATION : MemoryInfo.MEMORY_TYPE.LABELS;
            }

            // The revert snapshot is taken before the rows are shown, so later edits to the grid
            // do not reach it.
            _configurationPagesCopy = (List<MemoryInfo>)newConfigPages.DeepClone();

            ConfigurationPages = new List<MemoryInfo>(newConfigPages);
        }


        private Task SaveMemoryToFile()
        {
            // Returns false when no file name is chosen, and then nothing is written.
            if (FileDialogService.SaveMemoryToHex(CurrentlySelected.ConfObj.Name, out string fileName))
            {
                try
                {
                    using (BinaryWriter writer = new BinaryWriter(File.Open(fileName, FileMode.Create)))
                    {
                        //skip the page number
                        byte[] output = ConfigurationPages.SelectMany(x => x.Data.Skip(1).Take(16)).ToArray();

                        // The file holds up to 16 bytes per page, back to back and without page
                        // numbers, so 3 full pages give 48 bytes; bytes after index 16 of Data are
                        // not saved.
                        for (int i = 0; i < output.Length; i++)
                        {
                            writer.Write(output[i]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Reporter.LogError("Failed to write HEX file in SaveMemoryToFile", ex);
                    Reporter.StatusError(UserMessages.HexDataFileWriteFailed);
                }
            }

            // The work runs synchronously, and a completed task is returned to fit
            // AsyncRelayCommand.
            return Task.CompletedTask;
        }

        private Task LoadMemoryFromFile()
        {
            if(FileDialogService.OpenHexMemory(out string fileName))
            {
                if (File.Exists(fileName))
                {
                    try
                    {
                        // Works on copies of the rows, and the grid list is replaced only once the
                        // read has finished.
                        MemoryInfo[] hexConfig = ConfigurationPages.Select(x => x.Clone()).ToArray();

                        using (BinaryReader reader = new BinaryReader(File.Open(fileName, FileMode.Open)))
                        {
                            // Reads one 16-byte block per row in order, and a short or empty block
                            // ends the loop; a 40-byte file fills rows 0 and 1, drops its last 8
                            // bytes and leaves the later rows as they were.
                            for (int i = 0; i < hexConfig.Length; i++)
                            {
                                byte[] buff = reader.ReadBytes(16);
                                //every page in the hex file contains 16 bytes
                                if (buff.Length != 16)
                                    break;

                                // The block goes into Data[1] to Data[16], so the page number in
                                // Data[0] is kept.
                                Array.Copy(buff, 0, hexConfig[i].Data, 1, 16);
                            }
                        }

                        ConfigurationPages = new List<MemoryInfo>(hexConfig);
                    }
                    catch (Exception ex)
                    {
                        Reporter.LogError("Failed to write HEX file in SaveMemoryToFile", ex);
                        Reporter.StatusError(UserMessages.HexDataFileWriteFailed);
                    }
                }
            }

            return Task.CompletedTask;
        }
    }
}
