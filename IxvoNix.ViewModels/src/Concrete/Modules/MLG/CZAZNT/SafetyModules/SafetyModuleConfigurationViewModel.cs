/*
 * Edits the safety modules of a CZAZNT_MLG configuration for a view. parentConfObj.SafetyModules
 * holds one head per module, each head links further levels through Next and Previous, and Current
 * marks the one being shown. Commands add, remove and step through modules and levels, reset
 * Current from a default file or the factory, and save or load modules as files. Reading and
 * writing a module goes over the parent's Modbus connection to the sector slot given by
 * FunctionIndex minus one, and a successful write is also copied into the parent's Basis. Modules
 * added here get FunctionIndex 0xFFFF, which the write path refuses.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.Interfaces;
using IxvoNix.Core.Data;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.FileHandlers;
using IxvoNix.Core.DataIO.FileHandlers.Services;
using IxvoNix.Core.DataIO.FileHandlers.SafetyModules;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.DataIO.Requests.Modbus;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.SafetyModules
{
    public class SafetyModuleConfigurationViewModel : ViewModelBase, IReferencesParent
    {
        /// <summary>
        /// Upper bound checked by CanAddNewSafetyModule against the count of every head and every
        /// level across all modules, not heads alone.
        /// </summary>
        private const int MAX_NUMBER_OF_MODULES = 64;

        #region Private fields
        private ModuleBaseViewModel parent;
        private SafetyModuleBase current;
        private bool enableDebugView;

        /// <summary>
        /// Parent's configuration, cast once in the constructor; adding, removing and counting use
        /// its SafetyModules and SafetyInfos.
        /// </summary>
        private CZAZNT_MLG parentConfObj;
        private readonly ModbusDeviceConfigurationFetcher _internalFetcher;
        private readonly ModbusDeviceConfigurationWriter _internalWriter;
        /// <summary>
        /// Null when the default-configurations service could not be created; the
        /// GetDefaultConfigurations overloads then return empty arrays.
        /// </summary>
        private readonly IDefaultConfigurationSource _defaultConfigurationsSource;
        #endregion

        #region Public properties

        public ModuleBaseViewModel Parent
        {
            get => parent;
            set => SetProperty(ref parent, value);
        }

        public SafetyModuleBase Current
        {
            get => current;
            set => SetProperty(ref current, value);
        }

        /// <summary>
        /// Toggled by SwitchBetweenViews and passed to the file writer when Current is saved.
        /// </summary>
        public bool EnableDebugView
        {
            get => enableDebugView;
            set => SetProperty(ref enableDebugView, value);
        }

        #endregion

        #region Commands

        public RelayCommand SwitchNextModuleCommand { get; }
        public RelayCommand SwitchPrevModuleCommand { get; }

        public RelayCommand RemoveSafetyModuleCommand { get; }

        public RelayCommand SwitchBetweenViewsCommand { get; }

        public ParameterizedRelayCommand<SafetyModuleBase> AddNewLevelCommand { get; }

        public ParameterizedRelayCommand<SafetyModuleBase> AddNewModuleCommand { get; }

        /// <summary>
        /// Reads the given module's data back from the device.
        /// </summary>
        public ParameterizedAsyncRelayCommand<SafetyModuleBase> UpdateConfigurationCommand { get; }

        public ParameterizedAsyncRelayCommand<SafetyModuleBase> WriteConfigurationCommand { get; }

        public RelayCommand LoadDefaultConfigurationFromDatabaseCommand { get; }

        public ParameterizedRelayCommand<IDefaultConfigurationInfo> LoadDefaultConfigurationFromFileCommand { get; }

        #endregion

        public SafetyModuleConfigurationViewModel(CZAZNTViewModel czazViewModel)
        {
            if (czazViewModel != null)
            {
                Parent = czazViewModel;
                this.parentConfObj = Parent.ConfObj as CZAZNT_MLG;
            }

            // Starts on the first module head, or on null when the configuration holds none.
            if (this.Parent.ConfObj is CZAZNT_MLG mlgConfiguration)
            {
                this.Current = mlgConfiguration.SafetyModules.FirstOrDefault();
            }


            this._internalFetcher = new ModbusDeviceConfigurationFetcher();
            this._internalWriter = new ModbusDeviceConfigurationWriter();

            this.RemoveSafetyModuleCommand = new RelayCommand(RemoveModule);
            this.SwitchNextModuleCommand = new RelayCommand(SwitchModuleToNext);
            this.SwitchPrevModuleCommand = new RelayCommand(SwitchModuleToPrevious);
            SwitchBetweenViewsCommand = new RelayCommand(SwitchBetweenViews);
            AddNewLevelCommand = new ParameterizedRelayCommand<SafetyModuleBase>(AddNewLevel);
            AddNewModuleCommand = new ParameterizedRelayCommand<SafetyModuleBase>(AddNewModule);
            UpdateConfigurationCommand = new ParameterizedAsyncRelayCommand<SafetyModuleBase>(ProcessUpdateSafetyConfigRequest);
            WriteConfigurationCommand = new ParameterizedAsyncRelayCommand<SafetyModuleBase>(ProcssWriteSafetyConfigRequest);
            LoadDefaultConfigurationFromDatabaseCommand = new RelayCommand(LoadDefaultConfigurationFromDatabase);
            LoadDefaultConfigurationFromFileCommand = new ParameterizedRelayCommand<IDefaultConfigurationInfo>(LoadDefaultConfigurationFromFile);

            _defaultConfigurationsSource = TryCreateDefaultConfigurationSource();
        }


        #region Configuration

        /// <summary>
        /// Overwrites Current's data, through Translate, with the Basis of the module read from
        /// info.Path. A null Current or a file that reads as null ends in the failure status
        /// instead.
        /// </summary>
        private void LoadDefaultConfigurationFromFile(IDefaultConfigurationInfo info)
        {
            if (Current != null)
            {
                var configuration = SafetyModuleConfigurationReader.ReadFile(info.Path);

                if (configuration != null)
                {
                    Current.Translate(configuration.Basis);
                    Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.SafetyConfigurationResetToDefaulSuccessfull);
                    return;
                }
            }

            Reporter.StatusError(UserMessages.SafetyConfigurationResetToDefaultFailed);
        }

        /// <summary>
        /// Same flow as the file variant, but the default comes from
        /// SafetyModuleFactory.CreateDefault, keyed by Current's function identifier.
        /// </summary>
        private void LoadDefaultConfigurationFromDatabase()
        {
            if (Current != null)
            {
                var configuration = SafetyModuleFactory.CreateDefault((int)this.Current.FunctionIdentificator);

                if (configuration != null)
                {
                    Current.Translate(configuration.Basis);
                    Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.SafetyConfigurationResetToDefaulSuccessfull);

                    return;
                }
            }

            Reporter.StatusError(UserMessages.SafetyConfigurationResetToDefaultFailed);
        }

        #endregion

        #region Defaults

        private IDefaultConfigurationSource TryCreateDefaultConfigurationSource()
        {
            try
            {
                // Defaults live under Data/Zabezpieczenia in the working directory. Any exception
                // is logged and turned into null rather than failing construction.
                return new SafetyModuleDefaultConfigurationService(
                    Path.Combine(
                        Directory.GetCurrentDirectory(), "Data", "Zabezpieczenia"));
            }
            catch (Exception ex)
            {
                Reporter.LogError("Could not create or open default configurations directory.", ex);
                return null;
            }
        }

        public IDefaultConfigurationInfo[] GetDefaultConfigurations(int id)
        {
            // The null-conditional chain turns a missing source or a null listing into an empty
            // array, so callers never get null.
            return this._defaultConfigurationsSource?.List(id)?.ToArray() ?? Array.Empty<IDefaultConfigurationInfo>();
        }

        public IDefaultConfigurationInfo[] GetDefaultConfigurations()
        {
            return this._defaultConfigurationsSource?.List()?.ToArray() ?? Array.Empty<IDefaultConfigurationInfo>();
        }

        #endregion


        #region Commands support 

        /// <summary>
        /// Adds the given instance itself as a new module head, not a copy. Its FunctionIndex
        /// becomes 0xFFFF inside AddNewSafetyModuleInstance.
        /// </summary>
        public void AddNewModule(SafetyModuleBase moduleTypeToAdd)
        {
            if (moduleTypeToAdd != null && CanAddNewSafetyModule())
            {
                AddNewSafetyModuleInstance(moduleTypeToAdd, addAsNewLevel: false);
            }
        }

        public void AddNewLevel(SafetyModuleBase target)
        {
            // Always extends the chain that Current is in, whatever level is selected. It walks to
            // the tail first. Example: if the tail has Level 1, the clone goes after it with Level
            // 2, even when Current is an earlier level.
            if (this.Current != null && CanAddNewSafetyModule())
            {
                SafetyModuleBase current = this.Current;
                while (current.Next != null)
                {
                    current = current.Next;
                }

                // The clone copies the tail's settings. Linking both directions keeps backward
                // walks (RemoveModule) and forward walks (counting, GetLastInChain) consistent.
                var clone = current.DeepClone();

                clone.Previous = current;
                current.Next = clone;
                clone.Level = current.Level + 1;

                // 0xFFFF marks a level with no device slot yet, so WriteConfigurationCommand
                // refuses it.
                clone.FunctionIndex = 0xFFFF;

                Current = clone;
                Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.SafetyLevelAdded);
            }
        }

        /// <summary>
        /// Removes the whole module that Current belongs to, whichever of its levels is selected.
        /// </summary>
        public void RemoveModule()
        {
            if (this.Current != null)
            {
                // Removing works on the list of chain heads, so the head of the current chain is
                // looked up first.
                SafeObservableCollection<SafetyModuleBase> collection = this.parentConfObj.SafetyModules;

                SafetyModuleBase head = this.Current;
                while (head.Previous != null)
                {
                    head = head.Previous;
                }

                // The index is taken before removal so the selection can stay at the same
                // position. Example: with heads A, B, C, removing B (index 1) selects C, which is
                // now at index 1. Removing C (index 2) leaves two heads; 2 is not below Count, so
                // B, the last, is selected. Removing the only head selects null.
                int index = collection.FindIndex(x => x == head);

                // The levels hang off the head through Next, so removing the head from the
                // collection drops them with it.
                RemoveAllSafetyModuleLevels(head);

                Current = index < collection.Count ? collection[index] : collection.LastOrDefault();
                Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.SafetyModuleRemoved);
            }
        }

        /// <summary>
        /// Picks the unlink routine by Current's position in its chain. A level with no neighbours
        /// removes its whole module.
        /// </summary>
        public void RemoveLevel()
        {
            if (this.Current != null)
            {
                if (this.Current.Previous == null && this.Current.Next == null)
                {
                    RemoveModule();
                    return;
                }

                if (this.Current.Previous == null)
                {
                    RemoveFirstLevel(this.Current);
                    return;
                }

                if (this.Current.Next == null)
                {
                    RemoveLastLevel(this.Current);
                    return;
                }

                RemoveMiddleLevel(this.Current);
            }
        }

        public void SwitchModuleToNext()
        {
            if (Current != null)
            {
                Current = Current?.Next;
            }
        }

        public void SwitchModuleToPrevious()
        {
            if (Current != null)
            {
                Current = Current?.Previous;
            }
        }

        public void SaveSafetyModuleConfigurationToFile(string filePath)
        {
            // Only Current is written; the debug-view flag goes to the writer with it.
            if (Current != null)
            {
                SafetyModuleConfigurationWriter.Write(filePath, Current, this.EnableDebugView);
            }
        }

        public void LoadSafetyModuleConfigurationFromFile(IEnumerable<string> filePaths)
        {
            // Each existing, readable file becomes a new module head. Files that are missing or
            // read as null are skipped silently, and Current ends on the last module loaded.
            foreach (var path in filePaths)
            {
                if (File.Exists(path))
                {
                    var safetyConfig = SafetyModuleConfigurationReader.ReadFile(path);
                    if (safetyConfig != null)
                    {
                        AddNewSafetyModuleInstance(safetyConfig, addAsNewLevel: false);
                        Current = safetyConfig;
                    }
                }
            }
        }

        /// <summary>
        /// The loaded module is appended after the tail of Current's chain. Current moves to it
        /// only when AddLevel accepted it, which is checked by seeing that it is now the chain's
        /// last level.
        /// </summary>
        public void LoadSafetyModuleConfigurationFromFileAsLevel(string path)
        {
            if (File.Exists(path))
            {
                var safetyConfig = SafetyModuleConfigurationReader.ReadFile(path);
                if (safetyConfig != null)
                {
                    AddNewSafetyModuleInstance(safetyConfig, addAsNewLevel: true);
                    if (this.Current?.GetLastInChain() == safetyConfig)
                    {
                        Current = safetyConfig;
                    }
                }
            }
        }

        private async Task ProcessUpdateSafetyConfigRequest(SafetyModuleBase targetModule)
        {
            // CanFetch gates the request on the connection. The whole read has a one-second
            // cancellation budget.
            if (targetModule != null && await this.Parent.ConfObj.CanFetch())
            {
                var cts = new CancellationTokenSource();
                cts.CancelAfter(TimeSpan.FromSeconds(1));

                Reporter.Status(APPLICATION_STATUS.BUSY, UserMessages.SafetyConfigurationReadInProgress);
                var res = await InternalUpdateSafetyConfig(targetModule, cts.Token);

                if (res)
                {
                    Reporter.Status(APPLICATION_STATUS.NORMAL, string.Format(UserMessages.SafetyConfigurationReadSuccessfullInterpolation, targetModule.Ident));
                }
                else
                {
                    Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.SafetyConfigurationReadFailed);
                }
            }
        }

        private async Task ProcssWriteSafetyConfigRequest(SafetyModuleBase targetModule)
        {
            if (targetModule != null && await this.Parent.ConfObj.CanFetch())
            {
                // Every module added or loaded through this class gets 0xFFFF, so only modules
                // whose FunctionIndex was set elsewhere reach the device.
                if (targetModule.FunctionIndex >= 0xFFFF)
                {
                    Reporter.StatusError(UserMessages.CannotWriteSafetyConfiguration);
                    return;
                }


                Reporter.Status(APPLICATION_STATUS.BUSY, UserMessages.SafetyConfigurationWriteInProgress);

                // One two-second token covers both the write and the read-back below, so the
                // read-back gets only the time that is left.
                var ctsSend = new CancellationTokenSource();
                ctsSend.CancelAfter(TimeSpan.FromSeconds(2));

                var res = await InternalWriteSafetyConfig(targetModule, ctsSend.Token);

                if (res)
                {
                    Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.SafetyConfigurationWriteSuccessfull);
                }
                else
                {
                    Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.SafetyConfigurationWriteFailed);
                }

                // Reads the slot back whether or not the write succeeded, refreshing the module
                // from the device; its result is not reported.
                await InternalUpdateSafetyConfig(targetModule, ctsSend.Token);
            }
        }
            

        private async Task<bool> InternalUpdateSafetyConfig(SafetyModuleBase targetModule, CancellationToken token)
        {
            try
            {
                // The slot number is zero-based: FunctionIndex 5 reads slot 4. FunctionIndex 0
                // gives -1, which Convert.ToUInt16 rejects with an OverflowException. That
                // exception is caught below, so the method returns false.
                MemorySector fSection = new FunctionSector(60000, 44, 11, 4, Convert.ToUInt16(targetModule.FunctionIndex - 1), 0);
                List<byte[]> data = await _internalFetcher.FetchSectorDataAsync(Parent.ConfObj.Connection, fSection, token);
                if (data != null)
                {
                    // The big-endian word at bytes 2–3 of the first block must equal the module's
                    // function identifier. Otherwise the module is left unchanged and false is
                    // returned.
                    if (data[0].ToUInt16(2, Endianness.BigEndian) == targetModule.FunctionIdentificator)
                    {
                        targetModule.Translate(global::Common.Library.ModbusUtils.ToTalmerenFormat(data[0], 22));
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Reporter.LogError("Error while running method InternalUpdateSafetyConfig", e);
            }

            return false;
        }

        private async Task<bool> InternalWriteSafetyConfig(SafetyModuleBase targetModule, CancellationToken token)
        {
            // Serializes the module and writes it. Only after a confirmed write are the same bytes
            // mirrored into the parent's Basis, so a failed write leaves Basis untouched.
            try
            {
                List<byte[]> talmerenFormatDataToWrite = targetModule.Translate();

                bool isWritten = await WriteAutomationDataToDevice(targetModule, talmerenFormatDataToWrite, token);

                if (isWritten)
                {
                    UpdateDataInDeviceBasis(targetModule, talmerenFormatDataToWrite);
                }

                return isWritten;
            }
            catch (Exception e)
            {
                Reporter.LogError("Error while running method InternalUpdateSafetyConfig", e);
                return false;
            }
        }

        private async Task<bool> WriteAutomationDataToDevice(SafetyModuleBase targetModule, List<byte[]> talmerenFormatDataToWrite, CancellationToken ct)
        {
            // Same sector and slot as InternalUpdateSafetyConfig, so a write and a later read
            // address the same function.
            var section = new FunctionSector(60000, 44, 11, 4, Convert.ToUInt16(targetModule.FunctionIndex - 1), 0);
            var data = ModbusUtils.FromTalmerenFormat(talmerenFormatDataToWrite, 1, 16, 88);

            return await this._internalWriter.WriteSectorData(this.Parent.ConfObj.Connection, new ModbusWriteRequest(section, data, 0), ct);
        }

        private void UpdateDataInDeviceBasis(SafetyModuleBase targetModule, List<byte[]> talmerenFormatDataToWrite)
        {
            // Basis rows for functions start at 2469, with six rows per function slot. Example:
            // FunctionIndex 3 gives offset 12, so the arrays go to rows 2481, 2482 and so on.
            int startIndexOfFunctions = 2469;
            int offsetToTarget = (targetModule.FunctionIndex - 1) * 6;

            for (int i = 0; i < talmerenFormatDataToWrite.Count; ++i)
            {
                // Copies into the existing row array in place. Array.Copy throws if a row is
                // shorter than the source, and InternalWriteSafetyConfig catches that and returns
                // false.
                Array.Copy(talmerenFormatDataToWrite[i], Parent.ConfObj.Basis[startIndexOfFunctions + offsetToTarget + i], talmerenFormatDataToWrite[i].Length);
            }
        }

        private void SwitchBetweenViews()
        {
            this.EnableDebugView = !this.EnableDebugView;
        }

        //Metods used in conditions

        private bool CanAddNewSafetyModule()
        {
            // Counts every head plus each level linked after it. Example: modules with 3, 1 and 2
            // levels give 6. Adding is refused only once the count is above MAX_NUMBER_OF_MODULES,
            // and the error status is reported here.
            int numberOfModules = 0;

            foreach (SafetyModuleBase main in this.parentConfObj.SafetyModules)
            {
                numberOfModules++;

                for (var current = main; current.Next != null; current = current.Next)
                {
                    numberOfModules++;
                }
            }

            if (numberOfModules > MAX_NUMBER_OF_MODULES)
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.SafetyModulesLimitExceeded);
                return false;
            }

            return true;
        }

        private void RemoveAllSafetyModuleLevels(SafetyModuleBase moduleToRemove)
        {
            // Removes the head only; the later levels go with it because they are reached through
            // the head.
            this.parentConfObj.SafetyModules.Remove(moduleToRemove);
        }

        /// <summary>
        /// Relinks the neighbours around the removed level and shifts every later level down by
        /// one. Example: with Levels 1 to 4, removing Level 2 leaves the old 3 and 4 as 2 and 3.
        /// Current then moves to the level before.
        /// </summary>
        private void RemoveMiddleLevel(SafetyModuleBase levelToRemove)
        {
            void DecrementLevelRecursive(SafetyModuleBase current)
            {
                if (current == null)
                {
                    return;
                }

                current.Level--;
                DecrementLevelRecursive(current.Next);
            }

            var previous = levelToRemove.Previous;
            var next = levelToRemove.Next;

            // Both links must be rewired, or a walk in one direction would still reach the removed
            // level.
            previous.Next = next;
            next.Previous = previous;

            //Cascade number Translation
            DecrementLevelRecursive(next);

            Current = previous;

            Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.SafetyLevelRemoved);
        }

        private void RemoveLastLevel(SafetyModuleBase levelToRemove)
        {
            var previous = levelToRemove.Previous;
            // Clearing Next on the previous level drops the tail. No renumbering is needed because
            // nothing follows it.
            previous.Next = null;
            Current = previous;
            Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.SafetyLevelRemoved);
        }



        /// <summary>
        /// The second level takes the removed head's place in SafetyModules at the same index, so
        /// the module order is kept. Its chain is then renumbered down by one, and it becomes
        /// Current.
        /// </summary>
        private void RemoveFirstLevel(SafetyModuleBase levelToRemove)
        {
            void DecrementLevelRecursive(SafetyModuleBase current)
            {
                if (current == null)
                {
                    return;
                }

                current.Level--;
                DecrementLevelRecursive(current.Next);
            }

            //next is going to be main
            void MakeNewCurrentNewMain(SafetyModuleBase newCurrent, SafetyModuleBase oldCurrent)
            {
                // If oldCurrent is not found in the list, nothing is replaced.
                int index = this.parentConfObj.SafetyModules.FindIndex(x => x == oldCurrent);

                if (index >= 0)
                {
                    this.parentConfObj.SafetyModules[index] = newCurrent;
                }
            }

            var next = levelToRemove.Next;

            next.Previous = null;

            //cascade decrementation
            DecrementLevelRecursive(next);

            // Must run before Current changes, because Current is still the removed head that the
            // lookup searches for when called from RemoveLevel.
            MakeNewCurrentNewMain(next, Current);

            this.Current = next;

            Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.SafetyLevelRemoved);
        }

        private SafetyModuleBase FindPrototypeAndCloneIt(SafetyModuleBase moduleTypeToAdd)
        {
            // Returns a new module read from the first file in Data\Safety whose path has a
            // backslash directly followed by the function identifier's text, taken in GetFiles
            // order. Logs and returns null when no file matches.
            string folderName = Directory.GetCurrentDirectory() + "\\Data\\Safety";

            string[] files = Directory.GetFiles(folderName);

            foreach (string fileName in files)
            {
                if (Regex.IsMatch(fileName, @"^.*\\" + moduleTypeToAdd.FunctionIdentificator.ToString() + @".*$"))
                {
                    // we've found pattern with correct identifier
                    return SafetyModuleConfigurationReader.ReadFile(fileName);
                }
            }

            Reporter.LogError("SafetyModuleConfigurationViewModel " 
                + string.Format("could not find safety module prototype in folder {0} for id {1}", folderName, moduleTypeToAdd.ModuleIdentificator), null);
            return null;
        }

        private void AddNewSafetyModuleFromPrototype(SafetyModuleBase moduleTypeToAdd)
        {
            // Prefers the factory's default for the function identifier and falls back to Create
            // from the given module when that default is null.
            var newModule = SafetyModuleFactory.CreateDefault((int)moduleTypeToAdd.FunctionIdentificator) ?? SafetyModuleFactory.Create(moduleTypeToAdd);
            AddNewSafetyModuleInstance(newModule, addAsNewLevel: false);
        }

        private void AddNewSafetyModuleInstance(SafetyModuleBase moduleToAdd, bool addAsNewLevel = false)
        {
            // Modules that use the safety list get their own array snapshot of the parent's
            // SafetyInfos.
            if(moduleToAdd is IUsesSafetyList sl)
            {
                sl.SafetyInfos = this.parentConfObj.SafetyInfos.ToArray();
            }

            // Every module added through here loses any device slot, so it can't be written until
            // its FunctionIndex is set elsewhere.
            moduleToAdd.FunctionIndex = 0xFFFF;

            if (addAsNewLevel)
            {
                // Appends to the tail of Current's chain. A null Current, a null tail or a refusal
                // from AddLevel all report a type mismatch.
                if (this.Current?.GetLastInChain()?.AddLevel(moduleToAdd) == true)
                {
                    Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.SafetyLevelAdded);
                }
                else
                {
                    Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.SafetyLevelTypeMismatch);
                }

                return;
            }

            // Appended as a new head at the end of the module list. Unlike AddNewModule, this path
            // makes no limit check.
            this.parentConfObj.SafetyModules.Add(moduleToAdd);
            Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.SafetyModuleAdded);
        }

        #endregion
    }
}
