/*
 * Requests reach HandleRequestAsync from the four commands built in the constructor or from the
 * HandleRequest event handler, and it picks a private operation by the request's operation. Each
 * operation takes the request's file path when there is one and asks through a FileDialogService
 * dialog otherwise; a cancelled dialog ends the operation with no message. Readers and writers
 * come from ConfigurationReaderService and ConfigurationWriterService. A successful load or save
 * is recorded in the recent-files list in Settings. Offline copies live in an AutoSave folder and
 * are named from the device type and serial number; UPDATE writes them and
 * FindAndLoadPreviousConfigIntoObject reads them back.
 */
using ClosedXML.Excel;
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.Data;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.FileHandlers;
using IxvoNix.Core.DataIO.FileHandlers.Interfaces;
using IxvoNix.Core.DataIO.FileHandlers.Models;
using IxvoNix.Core.DataIO.FileHandlers.Reading;
using IxvoNix.Core.DataIO.FileHandlers.Writing;
using IxvoNix.Core.DataIO.Labels;
using IxvoNix.Core.Interfaces;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Delegates;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete
{
    /// <summary>
    /// The File menu and every file operation the other view models ask for: opening and saving
    /// configuration files, import and export of one module, labels to and from Excel, resetting
    /// to defaults, and the automatic offline copy of each device kept after a successful fetch or
    /// write. A request that carries a file path uses it; without one the file dialog is shown.
    /// </summary>
    public class FileMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// The folder is combined with Directory.GetCurrentDirectory() at each call, so the working
        /// directory at that moment decides where offline copies are written and looked for.
        /// </summary>
        private const string AUTO_SAVE_FOLDER_NAME = "AutoSave";
        /// <summary>
        /// Only offline-copy names get this extension here; paths from the dialogs are used as
        /// returned.
        /// </summary>
        private const string CONFIGURATION_FILE_EXTENSION = ".talmeren";
        /// <summary>
        /// The recent-files list is cut back to this many entries, newest first.
        /// </summary>
        private const int LAST_FILES_TO_KEEP = 10;

        /// <summary>
        /// Raised when the user starts a new, empty configuration.
        /// </summary>
        public event EventHandler NewConfigurationfile = delegate { };

        /// <summary>
        /// Raised with the device read from a file.
        /// </summary>
        public event EventHandler<ConfigurationObject> FileLoaded = delegate { };

        /// <summary>
        /// Raises NewConfigurationfile only; creating the empty configuration is left to its
        /// subscribers.
        /// </summary>
        public RelayCommand NewConfigurationCommand { get; }
        public AsyncRelayCommand OpenConfigurationCommand { get; }
        /// <summary>
        /// The parameter is any module view model; SaveDeviceAsync climbs to the top of its
        /// hierarchy and saves the whole device.
        /// </summary>
        public ParameterizedAsyncRelayCommand<ModuleBaseViewModel> SaveConfigurationCommand { get; }
        public ParameterizedAsyncRelayCommand<ModuleBaseViewModel> SaveConfigurationAsCommand { get; }

        public FileMenuViewModel()
        {
            NewConfigurationCommand = new RelayCommand(() => NewConfigurationfile(this, EventArgs.Empty));
            OpenConfigurationCommand = new AsyncRelayCommand(() => HandleRequestAsync(new FileOperationRequest(FILE_OPERATION.LOAD_FILE)));
            SaveConfigurationCommand = new ParameterizedAsyncRelayCommand<ModuleBaseViewModel>(target => HandleRequestAsync(new FileOperationRequest(FILE_OPERATION.SAVE, target)));
            SaveConfigurationAsCommand = new ParameterizedAsyncRelayCommand<ModuleBaseViewModel>(target => HandleRequestAsync(new FileOperationRequest(FILE_OPERATION.SAVE_AS, target)));
        }

        /// <summary>
        /// Handler of the file operation requests raised by the explorer, the I/O view model and
        /// the editor. Errors are reported, never thrown to the raiser.
        /// </summary>
        public async void HandleRequest(object sender, FileOperationRequest e)
        {
            // An event handler must return void, so the raiser cannot await; it regains control at
            // the first await inside the operation.
            await HandleRequestAsync(e);
        }

        /// <summary>
        /// Carries out one file operation; the task ends when the operation has.
        /// </summary>
        public async Task HandleRequestAsync(FileOperationRequest request)
        {
            // A null request is ignored without any message.
            if (request == null)
                return;

            try
            {
                // An operation value with no case here does nothing.
                switch (request.Operation)
                {
                    case FILE_OPERATION.LOAD_FILE:
                        // A path carried by the request wins; null from the dialog means the user
                        // cancelled.
                        string openPath = request.FilePath ?? AskForConfigurationToOpen();
                        if (openPath != null)
                            await LoadFromFileAsync(openPath);
                        break;
                    // No dialog is shown here; a null path ends in the missing-file message from
                    // LoadFromFileAsync.
                    case FILE_OPERATION.LOAD_FROM_FILE:
                        await LoadFromFileAsync(request.FilePath);
                        break;
                    case FILE_OPERATION.LOAD_DEFAULT_DEVICE:
                        // The device reset starts at the hierarchy top and includes its children;
                        // the module reset below touches only the target's own object.
                        ResetToDefaults(request.Target?.GetHierarchyTop()?.ConfObj, withChildren: true);
                        break;
                    case FILE_OPERATION.LOAD_DEFAULT_MODULE:
                        ResetToDefaults(request.Target?.ConfObj, withChildren: false);
                        break;
                    case FILE_OPERATION.UPDATE:
                        await UpdateAutoSavedCopyAsync(request.Target?.ConfObj);
                        break;
                    // SAVE reuses the device's own file, SAVE_AS always asks unless a path is
                    // given, and SAVE_COPY asks but leaves the device's FilePath untouched.
                    case FILE_OPERATION.SAVE:
                        await SaveDeviceAsync(request.Target, request.FilePath, askForPath: false, keepPath: true);
                        break;
                    case FILE_OPERATION.SAVE_AS:
                        await SaveDeviceAsync(request.Target, request.FilePath, askForPath: true, keepPath: true);
                        break;
                    case FILE_OPERATION.SAVE_COPY:
                        await SaveDeviceAsync(request.Target, request.FilePath, askForPath: true, keepPath: false);
                        break;
                    case FILE_OPERATION.IMPORT:
                        string importPath = request.FilePath ?? AskForConfigurationToOpen();
                        if (importPath != null)
                            await ImportIntoAsync(request.Target, importPath);
                        break;
                    case FILE_OPERATION.IMPORT_FROM_FILE:
                        await ImportIntoAsync(request.Target, request.FilePath);
                        break;
                    case FILE_OPERATION.EXPORT:
                        await ExportAsync(request.Target, request.FilePath);
                        break;
                    // The label operations run synchronously and ask for a path themselves when
                    // FilePath is null.
                    case FILE_OPERATION.IMPORT_LABELS_FROM_FILE:
                        ImportLabels(request.Target, request.FilePath);
                        break;
                    case FILE_OPERATION.EXPORT_LABELS_TO_FILE:
                        ExportLabels(request.Target, request.FilePath);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The user sees a generic message; the log gets the operation and the exception.
                Reporter.StatusError("Operacja na pliku zakończona niepowodzeniem");
                Reporter.LogError($"File operation {request.Operation} failed", ex);
            }
        }

        /// <summary>
        /// Reads the offline copy kept for the device that confObj belongs to into that device.
        /// False when there is none or it cannot be read.
        /// </summary>
        public async Task<bool> FindAndLoadPreviousConfigIntoObject(ConfigurationObject confObj)
        {
            // Only a hierarchy whose top is an MLGBase can have an offline copy.
            if (!(confObj?.GetHierarchyTop() is MLGBase device))
                return false;

            // A device without a serial number has no offline path, so nothing is read.
            string path = GetAutoSavePath(device);
            if (path == null || !File.Exists(path))
                return false;

            try
            {
                IConfigurationReader reader = ConfigurationReaderService.Get(device);
                // When the reader reports failure, AutoSaveFilePath is left as it was.
                if (!await reader.ReadIntoAsync(new FileInfo(path), device))
                    return false;

                // Remembering the path lets UpdateAutoSavedCopyAsync later overwrite this same
                // file.
                device.AutoSaveFilePath = path;
                return true;
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the caller sees nothing but false.
                Reporter.LogError("Could not read the offline copy " + path, ex);
                return false;
            }
        }

        #region Configuration files

        private async Task LoadFromFileAsync(string path)
        {
            // A null, empty or missing path gives the same message.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Reporter.StatusError(UserMessages.FileDoesNotExists);
                return;
            }

            Reporter.Status(APPLICATION_STATUS.BUSY, UserMessages.LoadingConfiguration);
            var file = new FileInfo(path);
            // The header is read before the body because it decides which reader is used; a null
            // header stops the load.
            Header header = await FileHeaderReader.ReadHeaderAsync(file);
            if (header == null)
            {
                Reporter.StatusError(UserMessages.FailedToImportConfigurationFromFileInvalidHeader);
                return;
            }

            // The header names the device type the file was written for, which picks the reader.
            IConfigurationReader reader = ConfigurationReaderService.Get(string.IsNullOrEmpty(header.TargetType) ? header.FileType : header.TargetType);
            // A null result ends the load without raising FileLoaded or changing the recent list.
            ConfigurationObject configuration = await reader.ReadAsync(file);
            if (configuration == null)
            {
                // The reader has already told the user why.
                return;
            }

            // Only a device remembers its file, so a later SAVE can write back to it; a loaded
            // module keeps no path.
            if (configuration is MLGBase device)
            {
                device.FilePath = file.FullName;
            }
            // The recent list is updated before subscribers receive the object.
            RememberFile(file.FullName);

            FileLoaded(this, configuration);
            Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.ConfigurationLoaded);
        }

        /// <summary>
        /// The whole device holding the target is saved. SAVE keeps to the device's own file when
        /// it has one; SAVE_COPY leaves that file as it was.
        /// </summary>
        private async Task SaveDeviceAsync(ModuleBaseViewModel target, string path, bool askForPath, bool keepPath)
        {
            // A null target, or a hierarchy whose top is not an MLGBase, gets the write-failure
            // message.
            if (!(target?.GetHierarchyTop()?.ConfObj is MLGBase device))
            {
                Reporter.StatusError(UserMessages.WriteToFileFail);
                return;
            }

            // For SAVE with no given path the device's FilePath is used, so a device opened from a
            // file is saved there without a dialog.
            if (path == null && !askForPath)
                path = device.FilePath;
            // Still no path, as for a device never saved, or for SAVE_AS and SAVE_COPY without
            // one: the dialog is shown.
            if (path == null)
                path = AskForConfigurationSavePath(device);
            if (path == null)
                return;

            Reporter.Status(APPLICATION_STATUS.BUSY, UserMessages.SavingConfiguration);
            IConfigurationWriter writer = ConfigurationWriterService.Get(device);
            // On failure neither FilePath nor the recent list changes.
            if (!await writer.WriteAsync(device, path))
            {
                Reporter.StatusError(UserMessages.WriteToFileFail);
                return;
            }

            // A copy still enters the recent list even though the device keeps pointing at its old
            // file.
            if (keepPath)
                device.FilePath = path;
            RememberFile(path);
            Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.ConfigurationSavedTo + path);
        }

        /// <summary>
        /// Keeps the offline copy of the device holding confObj in step with what it holds now.
        /// Only a device with a known serial number gets one, since the serial number names it.
        /// </summary>
        private async Task UpdateAutoSavedCopyAsync(ConfigurationObject confObj)
        {
            if (!(confObj?.GetHierarchyTop() is MLGBase device))
                return;

            // A path remembered earlier wins over one computed now, which can differ if the serial
            // number or working directory has changed.
            string path = device.AutoSaveFilePath ?? GetAutoSavePath(device);
            if (path == null)
                return;

            // The folder is created before writing; CreateDirectory does nothing when it already
            // exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (await ConfigurationWriterService.Get(device).WriteAsync(device, path))
            {
                device.AutoSaveFilePath = path;
            }
            else
            {
                // A failed write is logged only, and AutoSaveFilePath keeps its old value.
                Reporter.LogError("Could not update the offline copy " + path);
            }
        }

        private static string GetAutoSavePath(MLGBase device)
        {
            // The serial number names the file, so a blank or whitespace-only one means no copy.
            if (string.IsNullOrWhiteSpace(device.SerialNumber))
                return null;

            // Invalid file-name characters are dropped: a type named T with serial " 12/34 "
            // becomes "12/34" after Trim, then the split on '/' gives "T_1234".
            string name = device.Type.Name + "_" + string.Concat(device.SerialNumber.Trim().Split(Path.GetInvalidFileNameChars()));
            return Path.Combine(Directory.GetCurrentDirectory(), AUTO_SAVE_FOLDER_NAME, name + CONFIGURATION_FILE_EXTENSION);
        }

        #endregion

        #region Single module

        private async Task ImportIntoAsync(ModuleBaseViewModel target, string path)
        {
            // Import needs an existing object to read into.
            if (target?.ConfObj == null)
            {
                Reporter.StatusError(UserMessages.FailedToImportConfigurationFromFile);
                return;
            }
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Reporter.StatusError(UserMessages.FileDoesNotExists);
                return;
            }

            IConfigurationReader reader = ConfigurationReaderService.Get(target.ConfObj);
            // ReadIntoAsync fills the target's existing object instead of creating a new one.
            if (await reader.ReadIntoAsync(new FileInfo(path), target.ConfObj))
            {
                // The object now differs from what the device holds.
                target.ConfObj.ChangeState(DEVICE_STATE.NOT_IN_SYNC);
                Reporter.Status(APPLICATION_STATUS.NORMAL, $"{UserMessages.ModuleConfigurationLoadSuccessfullName} {target.ConfObj.Name}");
            }
            else
            {
                Reporter.StatusError(UserMessages.FailedToImportConfigurationFromFile);
            }
        }

        /// <summary>
        /// A device is exported whole, a module alone.
        /// </summary>
        private async Task ExportAsync(ModuleBaseViewModel target, string path)
        {
            ConfigurationObject confObj = target?.ConfObj;
            if (confObj == null)
            {
                Reporter.StatusError(UserMessages.ConfigurationExportFail);
                return;
            }

            // With no path the save dialog is shown, offering the serial number when the object is
            // a device.
            path = path ?? AskForConfigurationSavePath(confObj);
            if (path == null)
                return;

            IConfigurationWriter writer = ConfigurationWriterService.Get(confObj);
            // A device is written with WriteAsync, the same call SaveDeviceAsync uses, and any
            // other object with WriteSingleAsync.
            bool written = confObj is MLGBase
                ? await writer.WriteAsync(confObj, path)
                : await writer.WriteSingleAsync(confObj, path);

            if (written)
                Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.ConfigurationSavedTo + path);
            else
                Reporter.StatusError(UserMessages.ConfigurationExportFail);
        }

        /// <summary>
        /// The default pages of the object's type are put into it. Its basis, what the device
        /// holds, is kept, so the next write sends every page that differs from the defaults.
        /// </summary>
        private static void ResetToDefaults(ConfigurationObject confObj, bool withChildren)
        {
            if (confObj == null)
            {
                Reporter.StatusError(UserMessages.CannotResetConfigurationNoModule);
                return;
            }

            try
            {
                // With children, the objects come from Children.With(confObj); without, only
                // confObj itself is reset.
                foreach (ConfigurationObject obj in withChildren ? confObj.Children.With(confObj) : new[] { confObj })
                {
                    // Defaults are looked up by the object's runtime type, among devices for an
                    // MLGBase and among modules otherwise.
                    ConfigurationObject defaults = obj is MLGBase
                        ? ConfigurationObjectDatabase.GetDevice(obj.GetType())
                        : ConfigurationObjectDatabase.GetModule(obj.GetType());
                    // The basis is taken before Translate and put back after it, so whatever
                    // Translate does to it, it ends as it was.
                    List<byte[]> basis = obj.Basis;
                    obj.Translate(defaults.Translate());
                    obj.Basis = basis;
                    // Each reset object is marked out of sync with the device.
                    obj.ChangeState(DEVICE_STATE.NOT_IN_SYNC);
                }
                // An exception part-way leaves the objects already handled reset and the rest
                // unchanged.
                Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.DefaultConfigurationLoaded);
            }
            catch (Exception ex)
            {
                Reporter.StatusError(UserMessages.DefaultConfigurationLoadFailed);
                Reporter.LogError("Reset to default configuration failed", ex);
            }
        }

        #endregion

        #region Labels

        /// <summary>
        /// Each group of labels in the workbook goes to the object of the target's device it was
        /// written for.
        /// </summary>
        private void ImportLabels(ModuleBaseViewModel target, string path)
        {
            ConfigurationObject device = target?.GetHierarchyTop()?.ConfObj;
            if (device == null)
            {
                Reporter.StatusError(UserMessages.LabelsImportFailed);
                return;
            }

            path = path ?? AskForLabelsToOpen();
            if (path == null)
                return;

            // The object list is built once and reused for every group.
            var objects = device.Children.With(device).ToList();
            using (var importer = new LabelsImporter(path))
            {
                foreach (LabelInfoGroup group in importer.ReadAllLabels())
                {
                    // Any stops at the first object whose InsertLabelsIntoObject returns true, so
                    // a group goes into at most one object; a group no object takes is logged and
                    // the import goes on.
                    if (!objects.Any(obj => importer.InsertLabelsIntoObject(obj, group)))
                    {
                        Reporter.LogError($"{UserMessages.LabelsImportFailedToModule} {group.ModuleId}");
                    }
                }
            }
            // The success message appears even when some groups were only logged; exceptions here
            // reach the catch in HandleRequestAsync.
            Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.FileReadSucessfully);
        }

        /// <summary>
        /// Writes the labels of the target's device and its modules in the layout LabelsImporter
        /// reads: a header row, then per object its header, tracks, LED groups, LEDs and other
        /// labels, numbered from 0 within the object.
        /// </summary>
        private void ExportLabels(ModuleBaseViewModel target, string path)
        {
            ConfigurationObject device = target?.GetHierarchyTop()?.ConfObj;
            if (device == null)
            {
                Reporter.StatusError(UserMessages.LabelsExportFailed);
                return;
            }

            path = path ?? AskForLabelsSavePath(device);
            if (path == null)
                return;

            try
            {
                // The workbook is disposed after SaveAs; a failure anywhere inside is caught
                // below.
                using (var workbook = new XLWorkbook())
                {
                    IXLWorksheet sheet = workbook.AddWorksheet("Teksty");
                    string[] titles = { "Indeks", "Numer modułu", "Moduł", "Adres", "Numer typu", "Typ", "Tekst" };
                    for (int i = 0; i < titles.Length; i++)
                        sheet.Cell(1, i + 1).Value = titles[i];

                    // Row 1 holds the titles, and ClosedXML rows and columns count from 1, so data
                    // starts at row 2.
                    int row = 2;
                    // The device comes first, then its children, in the order Children gives.
                    foreach (ConfigurationObject obj in new[] { device }.Concat(device.Children))
                    {
                        // The index restarts at 0 for each object.
                        int index = 0;
                        foreach ((LABEL_TYPE type, string content) in EnumerateLabels(obj))
                        {
                            sheet.Cell(row, 1).Value = index++;
                            sheet.Cell(row, 2).Value = obj.ID;
                            sheet.Cell(row, 3).Value = obj.Name;
                            sheet.Cell(row, 4).Value = obj.Address;
                            // Both the numeric type and its description are written.
                            sheet.Cell(row, 5).Value = (int)type;
                            sheet.Cell(row, 6).Value = type.Description();
                            // A null label is written as an empty cell text.
                            sheet.Cell(row, 7).Value = content ?? string.Empty;
                            row++;
                        }
                    }
                    workbook.SaveAs(path);
                }
                Reporter.Status(APPLICATION_STATUS.NORMAL, $"{UserMessages.LabelsExportedTo} {path}");
            }
            catch (Exception ex)
            {
                Reporter.StatusError(UserMessages.LabelsExportFailed);
                Reporter.LogError("Labels export failed", ex);
            }
        }

        private static IEnumerable<(LABEL_TYPE, string)> EnumerateLabels(ConfigurationObject obj)
        {
            // The header comes first for every object, even when it is null.
            yield return (LABEL_TYPE.HEADER, obj.Header);

            if (obj is IHasTracks hasTracks)
            {
                foreach (TrackBase track in hasTracks.GetTracks())
                    yield return (LABEL_TYPE.TRACK, track.Header);
            }

            if (obj is IHasLEDs hasLeds)
            {
                foreach (var group in hasLeds.LEDGroups)
                    yield return (LABEL_TYPE.LED_GROUP, group.Label);
                // All group labels come before any LED: two groups of three LEDs give two group
                // rows, then six LED rows.
                foreach (var led in hasLeds.LEDGroups.SelectMany(g => g.LEDs))
                    yield return (LABEL_TYPE.LED, led.Header);
            }

            if (obj is IHasAdditionalLabels hasLabels)
            {
                foreach (string label in hasLabels.EnumerateAdditionalLabels())
                    yield return (LABEL_TYPE.OTHER, label);
            }
        }

        #endregion

        #region Recent files and dialogs

        private static void RememberFile(string path)
        {
            // Without loaded settings the recent list is not kept at all.
            if (Settings.Properties == null)
                return;

            List<FileInfo> lastFiles = Settings.Properties.LastFiles;
            // Paths are compared as full paths, ignoring case, so one file reached by another
            // spelling appears once.
            lastFiles.RemoveAll(f => string.Equals(f.FullName, Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase));
            lastFiles.Insert(0, new FileInfo(path));
            // After the insert, 11 entries lose index 10 onward, leaving 10.
            if (lastFiles.Count > LAST_FILES_TO_KEEP)
                lastFiles.RemoveRange(LAST_FILES_TO_KEEP, lastFiles.Count - LAST_FILES_TO_KEEP);
            // Saving runs on the thread pool and is not awaited, so its failure is not seen here.
            Task.Run(Settings.SaveAsync);
        }

        /// <summary>
        /// The dialog returning false means cancelled, mapped to null.
        /// </summary>
        private static string AskForConfigurationToOpen()
            => FileDialogService.OpenTalmerenConfiguration(out string path) ? path : null;

        private static string AskForConfigurationSavePath(ConfigurationObject confObj)
        {
            // A device with a serial number passes it to the dialog; a module is offered only its
            // name.
            string serial = (confObj as MLGBase)?.SerialNumber;
            bool chosen = string.IsNullOrWhiteSpace(serial)
                ? FileDialogService.SaveTalmerenConfiguration(confObj.Name, out string path)
                : FileDialogService.SaveTalmerenConfiguration(confObj.Name, serial, out path);
            return chosen ? path : null;
        }

        private static string AskForLabelsToOpen()
            => FileDialogService.OpenLabels(out string path) ? path : null;

        /// <summary>
        /// Returns null when the user cancels the labels save dialog.
        /// </summary>
        private static string AskForLabelsSavePath(ConfigurationObject confObj)
            => FileDialogService.SaveLabels(confObj.Name, out string path) ? path : null;

        #endregion
    }
}
