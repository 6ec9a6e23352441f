/*
 * Lets the user edit a PLC program in one of two editors and move it between the editor, local
 * files and a connected device. The constructor loads the symbol table, builds both editors over
 * it, picks the starting editor from a saved setting, and wires the commands. Writing to the
 * device compiles a binary and a store file, checks that their 24-byte preambles match, pads the
 * store file and uploads both. Reading downloads the binary, takes the editor type from its first
 * byte, downloads the matching store file, checks the preambles, trims the padding and loads the
 * store file into that editor. Clearing uploads a fixed 32-byte binary.
 */
using Common.Library;
using IxvoNix.ViewModels.Base;
using IxvoNix.Core;
using IxvoNix.Core.Enums;
using IxvoNix.Core.Interfaces;
using IxvoNix.Logic.Base;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Files;
using IxvoNix.Logic.Models;
using IxvoNix.Logic.Services;
using IxvoNix.Logic.ViewModels;
using IxvoNix.Logic.ViewModels.Base;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxvoNix.ViewModels.Command.Base;

namespace IxvoNix.Logic
{
    /// <summary>
    /// Editor switching goes through the EditorType setter, which persists the choice and swaps
    /// CurrentEditor together.
    /// </summary>
    public class LogicConfiguratorMainViewModel : ViewModelBase
    {
        /// <summary>
        /// Size the store file is padded to on upload; its last 4 bytes hold the true length.
        /// </summary>
        const int STORE_FILE_SIZE_BYTES = 65536;

        private LogicEditorViewModelBase currentEditor;
        private EditorType editorType;

        public LogicEditorViewModelBase CurrentEditor { get => currentEditor; set => SetProperty(ref currentEditor, value); }
        /// <summary>
        /// Setting this persists the value, saves settings and replaces CurrentEditor; a type with
        /// no registered editor throws NotSupportedException from ChangeEditor.
        /// </summary>
        public EditorType EditorType
        {
            get => editorType; set
            {
                SetProperty(ref editorType, value);
                ChangeEditor(value);
            }
        }

        bool isConnectedWithDevice;
        /// <summary>
        /// Starts from the manager's state at construction and is refreshed by CanConnectWithPlc
        /// each time a device command starts.
        /// </summary>
        public bool IsConnectedWithDevice { get => isConnectedWithDevice; set => SetProperty(ref isConnectedWithDevice, value); }

        public RelayCommand CheckSyntaxCommand { get; }
        public RelayCommand WriteToFileBinaryCommand { get; }
        public RelayCommand WriteToFileTextCommand { get; }
        public RelayCommand ReadFromFileTextCommand { get; }

        public AsyncRelayCommand ReadFromDeviceCommand { get; }
        public AsyncRelayCommand WriteToDeviceCommand { get; }
        public AsyncRelayCommand ClearPlcProgramInDeviceCommand { get; }

        /// <summary>
        /// Loaded once from the database and shared by both editors, so both resolve the same
        /// symbol addresses.
        /// </summary>
        private readonly Memory[] _symbols;
        private readonly System.Collections.Generic.Dictionary<EditorType, LogicEditorViewModelBase> _availableEditors;
        private readonly IManagesPlc _plcManager;

        /// <summary>
        /// Set inside the background task and cleared in its finally block, so a failed transfer
        /// does not leave the command disabled; the write flag also gates clearing, so write and
        /// clear share one can-execute check.
        /// </summary>
        private bool _readPlcProgramOperationInProgress;
        private bool _writePlcProgramOperationInProgress;

        public LogicConfiguratorMainViewModel(IManagesPlc plcManager = null)
        {
            // The quoted string names a database source and is passed through unchanged.
            _symbols = Core.ConcreteModels.MLG.IxvoNixDatabaseConnection.Read<Memory>("CZAZNT_LOGIC_SYMBOLS").ToArray();
            _plcManager = plcManager;

            // Comparing with true treats a null manager as not connected.
            IsConnectedWithDevice = plcManager?.IsConnected == true;

            _availableEditors = new System.Collections.Generic.Dictionary<EditorType, LogicEditorViewModelBase>
            {
                [EditorType.InstructionList] = new InstructionListEditorViewModel(_symbols),
                [EditorType.Ladder] = new LadderDiagramEditorViewModel(_symbols),
            };

            (EditorType, LogicEditorViewModelBase) solution = ResolvePlcLogicEditor(_availableEditors);
            // Assigning EditorType also runs ChangeEditor, so constructing this view model writes
            // the resolved type back to settings and saves them.
            EditorType = solution.Item1;
            CurrentEditor = solution.Item2;

            CheckSyntaxCommand = new RelayCommand(CheckSyntax);
            WriteToFileBinaryCommand = new RelayCommand(WriteToFileBinary);
            WriteToFileTextCommand = new RelayCommand(WriteToFileText);
            ReadFromFileTextCommand = new RelayCommand(ReadFromFileText);

            // Write and clear both use CanWriteProgramToDevice, so they are available or blocked
            // together.
            ReadFromDeviceCommand = new AsyncRelayCommand(ReadFromDeviceAsync, CanReadProgramFromDevice);
            WriteToDeviceCommand = new AsyncRelayCommand(WriteToDeviceAsync, CanWriteProgramToDevice);
            ClearPlcProgramInDeviceCommand = new AsyncRelayCommand(ClearPlcProgramInDevice, CanWriteProgramToDevice);
        }

        bool CanWriteProgramToDevice()
        {
            return !_writePlcProgramOperationInProgress;
        }

        bool CanReadProgramFromDevice()
        {
            return !_readPlcProgramOperationInProgress;
        }

        (EditorType, LogicEditorViewModelBase) ResolvePlcLogicEditor(System.Collections.Generic.Dictionary<EditorType, LogicEditorViewModelBase> editors)
        {
            // The stored integer is cast straight to the enum, so any value can appear here,
            // including one with no editor.
            EditorType editorType = (EditorType)Settings.Properties.LogicEditorType;

            // A value with no registered editor falls back to InstructionList, so an unknown saved
            // setting still yields a usable editor.
            if (editors.ContainsKey(editorType))
            {
                return (editorType, editors[editorType]);
            }
            else
            {
                return (EditorType.InstructionList, editors[EditorType.InstructionList]);
            }
        }

        /// <summary>
        /// Each device command checks this when the user starts it, so each start refreshes
        /// IsConnectedWithDevice and shows the no-connection dialog when disconnected.
        /// </summary>
        bool CanConnectWithPlc()
        {
            IsConnectedWithDevice = _plcManager?.IsConnected == true;

            if (!IsConnectedWithDevice)
            {
                ShowDialogService.NoConnection();
            }

            return IsConnectedWithDevice;
        }

        void ChangeEditor(EditorType value)
        {
            if (!_availableEditors.ContainsKey(value))
            {
                throw new NotSupportedException($"Specified editor type value is not supported. Value: '{value}'");
            }

            // Persisting here makes the next construction start with the same editor through
            // ResolvePlcLogicEditor.
            Settings.Properties.LogicEditorType = (int)value;
            Settings.Save();

            CurrentEditor = _availableEditors[value];
        }

        async Task WriteToDeviceAsync()
        {
            // The connection is checked on the calling thread before the background task starts,
            // so a disconnected device only shows the dialog and does no work.
            if (!CanConnectWithPlc()) return;
            await Task.Run(async () =>
            {
                try
                {
                    // Returning here before the flag is set still runs the finally block, which
                    // leaves the flag false.
                    if (!AccessControl.Check(ACCESS_LEVEL.CONFIGURATION_LEVEL_2) || !ShowDialogService.WriteProgramConfirmation())
                    {
                        return;
                    }

                    _writePlcProgramOperationInProgress = true;

                    Reporter.Status(APPLICATION_STATUS.BUSY, "Zapisywanie programu do urządzenia...");

                    // Both artifacts go to fresh temporary files, which the editor methods accept
                    // as explicit paths instead of asking the user.
                    string binaryFileName = Path.GetTempFileName();
                    string storeFileName = Path.GetTempFileName();

                    // Both files are written before either result is checked, so the store file is
                    // attempted even when compilation fails.
                    bool binaryFileCreated = CurrentEditor.WriteToFileBinary(binaryFileName);
                    bool storeFileCreated = CurrentEditor.WriteToStoreFile(storeFileName);

                    if (!binaryFileCreated)
                    {
                        throw new Exception("Failed to compile program or write it to file.");
                    }

                    if (!storeFileCreated)
                    {
                        throw new Exception("Failed to write diagram/code to store file.");
                    }

                    // Throws when the two preambles differ, so a binary and a store file from
                    // different source never go to the device together.
                    VerifyStoreAndBinaryHashes(binaryFileName, storeFileName);

                    // Padding comes after the hash check; the preamble at the start of the file is
                    // unaffected.
                    PadStoreFile(storeFileName);

                    // The binary goes to the compiled slot first; the store file then goes to the
                    // slot chosen from the active editor type.
                    bool binaryUploadSuccessfull = await _plcManager.PlcController.UploadAsync(binaryFileName, PlcFileType.Compiled);
                    bool storeFileUploadSuccessfull = await _plcManager.PlcController.UploadAsync(storeFileName, GetPlcFileTypeFromEditorType(EditorType));

                    // Success is reported only when both uploads succeed; either failing reports
                    // an upload failure.
                    if (binaryUploadSuccessfull && storeFileUploadSuccessfull)
                    {
                        Reporter.Status();
                        ShowDialogService.UploadSuccessfull();
                        CurrentEditor.ConsoleMessages.Add("Zapisywanie programu PLC w urządzeniu zakończone");
                    }
                    else
                    {
                        Reporter.Status();
                        ShowDialogService.UploadFailed();
                        CurrentEditor.ConsoleMessages.Add("Zapisywanie programu PLC w urządzeniu zakończone niepowodzeniem");
                    }
                }
                catch (Exception ex)
                {
                    Reporter.LogError("Failed to upload plc program to device.", ex);
                    Reporter.Status();
                    ShowDialogService.UploadFailed();
                }
                finally
                {
                    _writePlcProgramOperationInProgress = false;
                }
            });
        }

        async Task ReadFromDeviceAsync()
        {
            // Same connection gate as writing, evaluated before the background task starts.
            if (!CanConnectWithPlc()) return;
            await Task.Run(async () =>
            {
                try
                {
                    _readPlcProgramOperationInProgress = true;

                    Reporter.Status(APPLICATION_STATUS.BUSY, "Pobieranie programu z urządzenia...");

                    // A null path from the download becomes an exception, which the catch block
                    // reports as a failed download.
                    string binaryFilePath = await _plcManager.PlcController.DownloadAsync(PlcFileType.Compiled)
                        ?? throw new Exception("Could not fetch binary file fromm device.");

                    // The editor type is taken from the binary, not from the current editor, so
                    // the store file is loaded into whichever editor produced it.
                    EditorType typeFromBinaryFile = ExtractStoreFileTypeFromCompiledFile(binaryFilePath);

                    if (!_availableEditors.ContainsKey(typeFromBinaryFile))
                    {
                        throw new ArgumentException("Editor type out of range or program format invalid.");
                    }

                    // Store-file slots are addressed as the editor type's numeric value plus two,
                    // while uploads map the type through GetPlcFileTypeFromEditorType; both enums
                    // must keep these two mappings in agreement.
                    string storeFilePath = await _plcManager.PlcController.DownloadAsync((PlcFileType)typeFromBinaryFile + 2)
                        ?? throw new Exception("Could not fetch store file fromm device.");

                    // The check reads only the first 24 bytes, so it works on the padded file
                    // before trimming.
                    VerifyStoreAndBinaryHashes(binaryFilePath, storeFilePath);

                    // Trimming removes the padding and the length field, so the editor reads only
                    // the original content.
                    TrimStoreFile(storeFilePath);

                    // Switching the editor here (which also saves the setting) makes the next line
                    // load into the editor that matches the downloaded program.
                    EditorType = typeFromBinaryFile;
                    CurrentEditor.ReadFromStoreFile(storeFilePath);

                    Reporter.Status();
                    ShowDialogService.DownloadSuccessfull();
                }
                catch (Exception ex)
                {
                    Reporter.LogError("Failed to read plc program from device.", ex);
                    Reporter.Status();
                    ShowDialogService.DownloadFailed();
                }
                finally
                {
                    _readPlcProgramOperationInProgress = false;
                }
            });
        }

        /// <summary>
        /// The device keeps STORE_FILE_SIZE_BYTES of the store file, its true length little-endian
        /// in the last 4 bytes, which TrimStoreFile cuts it back to.
        /// </summary>
        void PadStoreFile(string storeFilePath)
        {
            using (FileStream storeFileStream = File.Open(storeFilePath, FileMode.Open, FileAccess.ReadWrite))
            {
                // Uses the file's length before padding, so this must run on the unpadded file.
                byte[] lengthBytes = new byte[4];
                ((uint)storeFileStream.Length).InsertUInt32(lengthBytes, 0, Endianness.Little);
                // Seeking past the end and writing extends the file; FileStream fills the gap with
                // zero bytes.
                storeFileStream.Seek(STORE_FILE_SIZE_BYTES - lengthBytes.Length, SeekOrigin.Begin);
                storeFileStream.Write(lengthBytes, 0, lengthBytes.Length);
            }
        }

        void TrimStoreFile(string storeFilePath)
        {
            using (FileStream storeFileStream = File.Open(storeFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                byte[] lengthBytes = new byte[4];

                // Reads the length field written by PadStoreFile; for the example above this gives
                // 1000, and SetLength cuts the file back to 1000 bytes.
                storeFileStream.Seek(-4, SeekOrigin.End);
                storeFileStream.Read(lengthBytes, 0, lengthBytes.Length);

                uint trueLengthUint = lengthBytes.ToUInt32(0, Endianness.Little);
                storeFileStream.SetLength(trueLengthUint);
            }
        }

        async Task ClearPlcProgramInDevice()
        {
            // Shares the connection gate and the write flag with WriteToDeviceAsync, so clearing
            // and writing cannot overlap.
            if (!CanConnectWithPlc()) return;
            await Task.Run(async () =>
            {
                try
                {
                    if (!AccessControl.Check(ACCESS_LEVEL.CONFIGURATION_LEVEL_2) || !ShowDialogService.ResetProgramConfirmation())
                    {
                        return;
                    }

                    _writePlcProgramOperationInProgress = true;

                    Reporter.Status(APPLICATION_STATUS.BUSY, "Zapisywanie programu do urządzenia...");

                    // Only a compiled file is uploaded; no store file is sent when clearing.
                    string binaryFileName = Path.GetTempFileName();
                    bool createFileSuccess = CreateResetPlcProgramFile(binaryFileName);

                    if (!createFileSuccess)
                    {
                        throw new Exception("Failed to compile program or write it to file.");
                    }

                    bool uploadFileSuccess = await _plcManager.PlcController.UploadAsync(binaryFileName, PlcFileType.Compiled);

                    if (uploadFileSuccess)
                    {
                        Reporter.Status();
                        ShowDialogService.UploadSuccessfull();
                        CurrentEditor.ConsoleMessages.Add("Zapisywanie programu PLC w urządzeniu zakończone");
                    }
                    else
                    {
                        Reporter.Status();
                        ShowDialogService.UploadFailed();
                        CurrentEditor.ConsoleMessages.Add("Zapisywanie programu PLC w urządzeniu zakończone niepowodzeniem");
                    }
                }
                catch (Exception ex)
                {
                    Reporter.LogError("Failed to upload plc program to device.", ex);
                    Reporter.Status();
                    ShowDialogService.UploadFailed();
                }
                finally
                {
                    _writePlcProgramOperationInProgress = false;
                }
            });
        }

        /// <summary>
        /// Returns false instead of throwing on any I/O error, which the caller turns into an
        /// exception reported as an upload failure.
        /// </summary>
        bool CreateResetPlcProgramFile(string binaryFileName)
        {
            try
            {
                using (Stream stream = File.Open(binaryFileName, FileMode.Create, FileAccess.Write))
                {
                    // Writes a 32-byte file that is zero except byte 24; FileMode.Create truncates
                    // the temporary file first.
                    byte[] bytes = new byte[32];

                    bytes[24] = 0x3F;

                    stream.Write(bytes, 0, bytes.Length);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        void ReadFromFileText()
        {
            CurrentEditor.ReadFromStoreFile();
        }

        void WriteToFileText()
        {
            CurrentEditor.WriteToStoreFile();
        }

        void WriteToFileBinary()
        {
            CurrentEditor.WriteToFileBinary();
        }

        void CheckSyntax()
        {
            CurrentEditor.ValidateProgram();
        }

        /// <summary>
        /// Opens the binary to read the editor type stored in it.
        /// </summary>
        EditorType ExtractStoreFileTypeFromCompiledFile(string binaryFilePath)
        {
            using (Stream file = File.OpenRead(binaryFilePath))
            {
                // Reads the first byte of the file; ReadByte returns -1 only for an empty file.
                int lastByte = file.ReadByte();

                if (lastByte < 0)
                {
                    throw new InvalidOperationException("Could not extract store file type.");
                }

                // Keeps only the low two bits as the editor type; for example a first byte of 0x05
                // gives 0x05 & 0x03 = 1.
                return (EditorType)(lastByte & 0x03);
            }
        }

        /// <summary>
        /// Maps editor types to their upload slot by name; a type added to EditorType without a
        /// case here throws ArgumentException during upload.
        /// </summary>
        PlcFileType GetPlcFileTypeFromEditorType(EditorType editorType)
        {
            switch (editorType)
            {
                case EditorType.InstructionList:
                    return PlcFileType.InstructionList;
                case EditorType.Ladder:
                    return PlcFileType.LadderDiagram;
                default:
                    throw new ArgumentException("Unsupported editor type.");
            }
        }

        /// <summary>
        /// Compares the first 24 bytes of the two files and throws when they differ; both streams
        /// are disposed in finally, even when opening the second one fails.
        /// </summary>
        void VerifyStoreAndBinaryHashes(string binaryFileName, string storeFileName)
        {
            FileStream binaryFileStream = null;
            FileStream storeFileStream = null;

            try
            {
                binaryFileStream = new FileStream(binaryFileName, FileMode.Open);
                storeFileStream = new FileStream(storeFileName, FileMode.Open);

                // 24 is the preamble length that InstructionListEditorViewModel builds from the
                // code hash and flags.
                byte[] binaryFileMd5Bytes = new byte[24];
                byte[] storeFileMd5Bytes = new byte[24];

                binaryFileStream.Read(binaryFileMd5Bytes, 0, binaryFileMd5Bytes.Length);
                storeFileStream.Read(storeFileMd5Bytes, 0, storeFileMd5Bytes.Length);

                // StructuralEqualityComparer compares the arrays element by element; the default
                // array Equals would compare references and always fail.
                if (!System.Collections.StructuralComparisons.StructuralEqualityComparer.Equals(binaryFileMd5Bytes, storeFileMd5Bytes))
                {
                    throw new Exception("Preambles equality check failed.");
                }
            }
            finally
            {
                binaryFileStream?.Dispose();
                storeFileStream?.Dispose();
            }
        }
    }
}
