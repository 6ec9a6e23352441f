/*
 * Edits the automation (safety module) configurations of a CZAZNT_MLG device: it tracks the
 * selected module in Current, saves and loads modules as files, and reads or writes one module's
 * function sector over Modbus. A read fetches the sector, checks the identificator in the first
 * returned block against the module and translates the data into it. A write translates the module
 * to blocks, writes them, copies them into the parent's Basis on success, then reads the sector
 * back. Both device paths run only when ConfObj.CanFetch() is true and are bounded by a one- or
 * two-second timeout.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;
using IxvoNix.Core.Data;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.FileHandlers.SafetyModules;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.DataIO.Requests.Modbus;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.SafetyModules
{
    public class AutomationConfigurationViewModel : ViewModelBase, IReferencesParent
    {
        private const int MAX_NUMBER_OF_MODULES = 64;
        private ModuleBaseViewModel parent;
        private SafetyModuleBase current;
        private bool enableDebugView;
        /// <summary>
        /// Holds the same ConfObj cast to CZAZNT_MLG; it stays null when the cast fails, and file
        /// loading and the Basis update both dereference it.
        /// </summary>
        private CZAZNT_MLG parentConfObj;

        private readonly ModbusDeviceConfigurationFetcher _internalFetcher;
        private readonly ModbusDeviceConfigurationWriter _internalWriter;

        public ModuleBaseViewModel Parent
        {
            get => parent;
            set
            {
                SetProperty(ref parent, value);
            }
        }
        public SafetyModuleBase Current
        {
            get => current;
            set
            {
                SetProperty(ref current, value);
            }
        }

        public bool EnableDebugView
        {
            get => enableDebugView;
            set
            {
                SetProperty(ref enableDebugView, value);
            }
        }
        public RelayCommand SwitchBetweenViewsCommand { get; }
        public ParameterizedAsyncRelayCommand<SafetyModuleBase> UpdateConfigurationCommand { get; }
        public ParameterizedAsyncRelayCommand<SafetyModuleBase> WriteConfigurationCommand { get; }

        public AutomationConfigurationViewModel(CZAZNTViewModel czazViewModel)
        {
            if (czazViewModel != null)
            {
                Parent = czazViewModel;
                parentConfObj = czazViewModel.ConfObj as CZAZNT_MLG;
            }
            if (Parent.ConfObj is CZAZNT_MLG czazntMlg)
            {
                // The first entry of SafetyModules becomes the initial selection, or null when the
                // list is empty.
                Current = czazntMlg.SafetyModules.FirstOrDefault();
            }

            _internalFetcher = new ModbusDeviceConfigurationFetcher();
            _internalWriter = new ModbusDeviceConfigurationWriter();

            SwitchBetweenViewsCommand = new RelayCommand(SwitchBetweenViews);
            UpdateConfigurationCommand = new ParameterizedAsyncRelayCommand<SafetyModuleBase>(ProcessUpdateAutomationConfigRequest);
            WriteConfigurationCommand = new ParameterizedAsyncRelayCommand<SafetyModuleBase>(ProcssWriteAutomationConfigRequest);
        }

        public void SaveSafetyModuleConfigurationToFile(string filePath)
        {
            if (Current != null)
            {
                // Does nothing when no module is selected; the current debug-view flag is passed
                // to the writer with the module.
                SafetyModuleConfigurationWriter.Write(filePath, Current, EnableDebugView);
            }
        }

        public void LoadSafetyModuleConfigurationFromFile(IEnumerable<string> filePaths)
        {
            // Paths that do not exist are skipped silently, as are files for which the reader
            // returns null.
            foreach (var path in filePaths.Where(path => System.IO.File.Exists(path)))
            {
                SafetyModuleBase importedModule = SafetyModuleConfigurationReader.ReadFile(path);
                if (importedModule != null)
                {
                    // An imported module replaces the entry in Automations with the same
                    // FunctionIdentificator at the same index, so list order is kept; imports with
                    // no matching entry are dropped. With several files, Current ends on the last
                    // one that replaced an entry.
                    SafetyModuleBase configToReplace = parentConfObj.Automations.FirstOrDefault(x => x.FunctionIdentificator == importedModule.FunctionIdentificator);
                    if (configToReplace != null)
                    {
                        int index = parentConfObj.Automations.IndexOf(configToReplace);
                        parentConfObj.Automations.Remove(configToReplace);
                        parentConfObj.Automations.Insert(index, importedModule);
                        Current = importedModule;
                    }
                }
            }
        }

        private async Task ProcessUpdateAutomationConfigRequest(SafetyModuleBase targetModule)
        {
            if (targetModule != null && await Parent.ConfObj.CanFetch())
            {
                CancellationTokenSource ctSource = new CancellationTokenSource();
                // The whole read, including the fetch below, must finish within one second.
                ctSource.CancelAfter(TimeSpan.FromSeconds(1));
                Reporter.Status(APPLICATION_STATUS.BUSY, UserMessages.AutomationConfigurationReadInProgress);
                if (await InternalUpdateAutomationConfig(targetModule, ctSource.Token))
                {
                    Reporter.Status(APPLICATION_STATUS.NORMAL, string.Format(UserMessages.AutomationConfigurationReadSuccessfullInterpolation, targetModule.Ident));
                }
                else
                {
                    Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.AutomationConfigurationReadFailed);
                }
            }
        }

        private async Task ProcssWriteAutomationConfigRequest(SafetyModuleBase targetModule)
        {
            if (targetModule != null && await Parent.ConfObj.CanFetch())
            {
                // Function indexes at or above ushort.MaxValue are rejected before any status is
                // set or data is sent.
                if (targetModule.FunctionIndex >= ushort.MaxValue)
                {
                    Reporter.StatusError(UserMessages.CannotWriteAutomationConfiguration);
                    return;
                }
                Reporter.Status(APPLICATION_STATUS.BUSY, UserMessages.AutomationConfigurationWriteInProgress);
                CancellationTokenSource cts = new CancellationTokenSource();
                // One two-second token covers both the write and the read-back that follows it.
                cts.CancelAfter(TimeSpan.FromSeconds(2));
                if (await InternalWriteAutomationConfig(targetModule, cts.Token))
                {
                    Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.AutomationConfigurationWriteSuccessfull);
                }
                else
                {
                    Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.AutomationConfigurationWriteFailed);
                }
                // The read-back runs whether or not the write succeeded and refreshes the module
                // only when the device returns a matching identificator; its result is not
                // reported.
                await InternalUpdateAutomationConfig(targetModule, cts.Token);
            }
        }

        private async Task<bool> InternalUpdateAutomationConfig(SafetyModuleBase targetModule, CancellationToken token)
        {
            try
            {
                // The sector uses fixed arguments and the zero-based function index; for example,
                // FunctionIndex 3 yields 2.
                var functionSectorOfTargetModule = new FunctionSector(60000, 44, 11, 7, Convert.ToUInt16(targetModule.FunctionIndex - 1), 0, "Function sector");
                var rawDataFromDevice = await _internalFetcher.FetchSectorDataAsync(Parent.ConfObj.Connection, functionSectorOfTargetModule, token);
                if (rawDataFromDevice != null)
                {
                    // Bytes 2 and 3 of the first returned block, read big-endian, must equal the
                    // module's FunctionIdentificator; otherwise the data is ignored and the method
                    // returns false.
                    ushort identificator = rawDataFromDevice[0].ToUInt16(2, Endianness.BigEndian);
                    if (identificator == targetModule.FunctionIdentificator)
                    {
                        // Only the first returned block is converted, with 22 as the argument to
                        // ToTalmerenFormat, before the module parses it.
                        targetModule.Translate(ModbusUtils.ToTalmerenFormat(rawDataFromDevice[0], 22));
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and the method returns false, so callers see only
                // success or failure.
                Reporter.LogError("Error while running method InternalUpdateAutomationConfig", ex);
            }
            return false;
        }

        private async Task<bool> InternalWriteAutomationConfig(SafetyModuleBase targetModule, CancellationToken token)
        {
            try
            {
                List<byte[]> talmerenFormatDataToWrite = targetModule.Translate();
                bool writeSuccessFull = await WriteAutomationDataToDevice(targetModule, talmerenFormatDataToWrite, token);
                if (writeSuccessFull)
                {
                    // Basis is changed only after the device accepted the write, so the local copy
                    // does not get ahead of the device.
                    UpdateDataInDeviceBasis(targetModule, talmerenFormatDataToWrite);
                }
                return writeSuccessFull;
            }
            catch (Exception ex)
            {
                Reporter.LogError("Error while running method InternalWriteAutomationConfig", ex);
                return false;
            }
        }

        private async Task<bool> WriteAutomationDataToDevice(SafetyModuleBase targetModule, List<byte[]> talmerenFormatDataToWrite, CancellationToken ct)
        {
            // The translated blocks are converted back to raw data with fixed arguments 1, 16 and
            // 88, then written to the same sector that the read uses.
            var rawData = ModbusUtils.FromTalmerenFormat(talmerenFormatDataToWrite, 1, 16, 88);
            var functionSectorOfTargetModule = new FunctionSector(60000, 44, 11, 7, Convert.ToUInt16(targetModule.FunctionIndex - 1), 0, "Function sector");
            return await _internalWriter.WriteSectorData(Parent.ConfObj.Connection, new ModbusWriteRequest(functionSectorOfTargetModule, rawData), ct);
        }
        private void UpdateDataInDeviceBasis(SafetyModuleBase targetModule, List<byte[]> talmerenFormatDataToWrite)
        {
            // Each function owns six consecutive Basis entries starting at 2288; for example,
            // FunctionIndex 3 starts at 2288 + 2 * 6 = 2300. Block i goes into entry start + i, so
            // more than six blocks would overwrite the next function's entries.
            var indexOfFirstFunctionRegister = 2288 + (targetModule.FunctionIndex - 1) * 6;
            for (var i = 0; i < talmerenFormatDataToWrite.Count; i++)
            {
                // Each target Basis entry must be at least as long as the block copied into it.
                Array.Copy(talmerenFormatDataToWrite[i], parentConfObj.Basis[indexOfFirstFunctionRegister + i], talmerenFormatDataToWrite[i].Length);
            }
        }

        private void SwitchBetweenViews()
        {
            EnableDebugView = !EnableDebugView;
        }
    }
}
