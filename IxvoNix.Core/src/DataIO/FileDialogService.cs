/*
 * Shows the file dialogs the application uses to pick where to save or load each kind of file,
 * with one public method per file kind. Each method builds a Microsoft.Win32 dialog with its
 * filter, its default extension and, for saves, a suggested file name that is often stamped with
 * the current local time. It then hands the dialog to one of two private helpers, which show it
 * modally and turn its nullable result into a bool plus an out path. Methods that take a name
 * check it first and throw ArgumentException for null, empty or whitespace input before any dialog
 * opens. A cancelled or closed dialog gives false and a null path.
 */
using Microsoft.Win32;
using System;

namespace IxvoNix.Core.DataIO
{
    public static class FileDialogService
    {
        /// <summary>
        /// Year, month, day, hour and minute are joined by underscores, so suggested names hold no
        /// characters that Windows forbids in file names, such as colons, and they sort by time
        /// when listed by name.
        /// </summary>
        private const string DATE_TIME_FORMAT = "yyyy_MM_dd_HH_mm";
        /// <summary>
        /// Year and month only: every save in the same month gets the same suggested name.
        /// </summary>
        private const string DATE_FORMAT = "yyyy_MM";

        /// <summary>
        /// Builds a default name from a fixed prefix and the current minute, then calls the named
        /// overload, so the empty-name check there can never fire from this path.
        /// </summary>
        public static bool SaveRecording(out string filePath)
        {
            return SaveRecording("Zapis_rejestracji_" + DateTime.Now.ToString(DATE_TIME_FORMAT), out filePath);
        }

        public static bool SaveRecording(string fileName, out string filePath)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("String cannot be empty", nameof(fileName));
            }

            // Only this dialog and OpenRecording use the .CFG extension, and this is the only
            // dialog here with a starting folder, the user's Documents.
            SaveFileDialog sfd = new SaveFileDialog()
            {
                FileName = fileName,
                DefaultExt = ".CFG",
                Filter = "Pliki konfiguracji (*.CFG) | *.CFG",
                AddExtension = true,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
            };
            return ShowDialogAndGetResult(sfd, out filePath);
        }

        public static bool OpenExeFile(out string path)
        {
            // No file name is preset, and AddExtension appends .exe when the user types a name
            // without one.
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                DefaultExt = ".exe",
                Filter = "Pliki wykonywalne (*.exe) | *.exe",
                AddExtension = true
            };
            return ShowDialogAndGetResult(fileDialog, out path);
        }

        public static bool SaveMemoryToHex(string deviceName, out string filePath)
        {
            if (string.IsNullOrWhiteSpace(deviceName))
            {
                throw new ArgumentException("String cannot be empty", nameof(deviceName));
            }

            // The suggested name is the upper-cased device name, then the timestamp, then a fixed
            // suffix; ToUpper follows the current culture.
            SaveFileDialog dialog = new SaveFileDialog()
            {
                Filter = "Pliki danych (*.hex) | *.hex",
                FileName = deviceName.ToUpper() + '_' + DateTime.Now.ToString(DATE_TIME_FORMAT) + "_DATA_EXPORT",
                DefaultExt = ".hex"
            };
            return ShowDialogAndGetResult(dialog, out filePath);
        }

        public static bool SaveEvents(string name, out string filePath)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("String cannot be empty", nameof(name));
            }

            SaveFileDialog dialog = new SaveFileDialog()
            {
                Filter = "Pliki CSV (*.csv) | *.csv",
                DefaultExt = ".csv",
                FileName = "Zdarzenia_" + name + "_" + DateTime.Now.ToString(DATE_TIME_FORMAT)
            };
            return ShowDialogAndGetResult(dialog, out filePath);
        }

        public static bool SaveSafetyConfiguration(string functionIdentificator, string ident, out string filePath)
        {
            if (string.IsNullOrWhiteSpace(functionIdentificator))
            {
                throw new ArgumentException("String cannot be empty", nameof(functionIdentificator));
            }
            if (string.IsNullOrWhiteSpace(ident))
            {
                throw new ArgumentException("String cannot be empty", nameof(ident));
            }

            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Pliki konfiguracyjne zabezpieczeń (*.smc) | *.smc";
            sfd.FileName = functionIdentificator + '_' + ident + '_' + DateTime.Now.ToString(DATE_TIME_FORMAT);
            sfd.DefaultExt = ".smc";
            return ShowDialogAndGetResult(sfd, out filePath);
        }

        public static bool OpenSafetyConfigurations(out string[] paths)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Pliki konfiguracyjne zabezpieczeń (*.smc) | *.smc";
            ofd.DefaultExt = ".smc";
            // Multiselect lets the user pick several .smc files, so the paths are read through
            // ShowDialogAndGetResults from FileNames rather than FileName.
            ofd.Multiselect = true;
            return ShowDialogAndGetResults(ofd, out paths);
        }

        public static bool OpenSafetyConfiguration(out string path)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Pliki konfiguracyjne zabezpieczeń (*.smc) | *.smc";
            ofd.DefaultExt = ".smc";
            // Set to single selection to match the helper, which reads only FileName.
            ofd.Multiselect = false;
            return ShowDialogAndGetResult(ofd, out path);
        }

        public static bool SaveBinaryProgram(out string path)
        {
            // The date is formatted inline in day_month_year order, unlike the year-first
            // constants, and has no time part, so two saves on one day get the same suggested
            // name; the next two methods do the same.
            SaveFileDialog fileDialog = new SaveFileDialog
            {
                Filter = "Pliki binarne (*.bin) | *.bin",
                FileName = string.Format("PLC_{0:dd_MM_yyyy}", DateTime.Now),
                DefaultExt = ".bin"
            };
            return ShowDialogAndGetResult(fileDialog, out path);
        }

        public static bool SaveInstructionList(out string path)
        {
            SaveFileDialog fileDialog = new SaveFileDialog
            {
                Filter = "Pliki kodu Instruction List (*.il) | *.il",
                FileName = string.Format("PLC_Kod_{0:dd_MM_yyyy}", DateTime.Now),
                DefaultExt = ".il"
            };
            return ShowDialogAndGetResult(fileDialog, out path);
        }

        public static bool SaveLadderProgram(out string path)
        {
            SaveFileDialog fileDialog = new SaveFileDialog
            {
                Filter = "Pliki schematu drabinkowego (*.ld) | *.ld",
                FileName = string.Format("PLC_Ladder_{0:dd_MM_yyyy}", DateTime.Now),
                DefaultExt = ".ld"
            };
            return ShowDialogAndGetResult(fileDialog, out path);
        }

        public static bool SaveLabels(string name, out string path)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("String cannot be empty", nameof(name));
            }

            // Uses the same filter and extension as SaveIecPoints, so only the suggested name
            // tells the two exports apart.
            SaveFileDialog dialog = new SaveFileDialog()
            {
                Filter = "Skoroszyt programu Excel (*.xlsx) | *.xlsx",
                FileName = "Teksty_" + name.ToUpper() + "_" + DateTime.Now.ToString(DATE_FORMAT),
                DefaultExt = ".xlsx"
            };
            return ShowDialogAndGetResult(dialog, out path);
        }

        public static bool SaveMeasurementsConfiguration(out string path)
        {
            SaveFileDialog fileDialog = new SaveFileDialog
            {
                Filter = "Konfiguracja pomiarów (*.conf) | *.conf",
                FileName = "CZAZNT_Pomiary_" + DateTime.Now.ToString(DATE_FORMAT),
                DefaultExt = ".conf"
            };
            return ShowDialogAndGetResult(fileDialog, out path);
        }

        public static bool SaveIecPoints(string name, out string path)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("String cannot be empty", nameof(name));
            }

            // Unlike SaveLabels, the name is used as given, without upper-casing.
            SaveFileDialog fileDialog = new SaveFileDialog
            {
                Filter = "Skoroszyt programu Excel (*.xlsx) | *.xlsx",
                FileName = name + "_KODY_IEC_SSiN_" + DateTime.Now.ToString(DATE_FORMAT),
                DefaultExt = ".xlsx"
            };
            return ShowDialogAndGetResult(fileDialog, out path);
        }

        public static bool SaveTalmerenConfiguration(string name, out string path)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("String cannot be empty", nameof(name));
            }

            // This overload stamps only the year and month, while the overload with a serial
            // number uses the full timestamp.
            SaveFileDialog sd = new SaveFileDialog()
            {
                Filter = "Pliki konfiguracyjne TALMEREN (*.talmeren) | *.talmeren",
                FileName = name.ToUpper() + "_" + DateTime.Now.ToString(DATE_FORMAT),
                DefaultExt = ".talmeren"
            };
            return ShowDialogAndGetResult(sd, out path);
        }

        public static bool SaveTalmerenConfiguration(string name, string serial, out string path)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("String cannot be empty", nameof(name));
            }
            if (string.IsNullOrWhiteSpace(serial))
            {
                throw new ArgumentException("String cannot be empty", nameof(serial));
            }

            SaveFileDialog sd = new SaveFileDialog()
            {
                Filter = "Pliki konfiguracyjne TALMEREN (*.talmeren) | *.talmeren",
                FileName = name.ToUpper() + '_' + serial + '_' + DateTime.Now.ToString(DATE_TIME_FORMAT),
                DefaultExt = ".talmeren"
            };
            return ShowDialogAndGetResult(sd, out path);
        }

        public static bool OpenInstructionListProgram(out string path)
        {
            // From here on the open dialogs set only a filter, with no preset name or default
            // extension; OpenRecording is the one exception and copies the .CFG settings of
            // SaveRecording.
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                Filter = "Pliki kodu Instruction List (*.il) | *.il"
            };
            return ShowDialogAndGetResult(fileDialog, out path);
        }

        public static bool OpenMeasurementConfiguration(out string path)
        {
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                Filter = "Konfiguracja pomiarów (*.conf) | *.conf"
            };
            return ShowDialogAndGetResult(fileDialog, out path);
        }

        public static bool OpenLadderProgram(out string path)
        {
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                Filter = "Pliki schematu drabinkowego (*.ld) | *.ld"
            };
            return ShowDialogAndGetResult(fileDialog, out path);
        }

        public static bool OpenRecording(out string path)
        {
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                DefaultExt = ".CFG",
                Filter = "Pliki konfiguracji (*.CFG) | *.CFG",
                AddExtension = true
            };
            return ShowDialogAndGetResult(fileDialog, out path);
        }

        public static bool OpenTalmerenConfiguration(out string path)
        {
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                Filter = "Pliki konfiguracyjne TALMEREN (*.talmeren) | *.talmeren"
            };
            return ShowDialogAndGetResult(fileDialog, out path);
        }

        public static bool OpenHexMemory(out string path)
        {
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                Filter = "Pliki danych (*.hex) | *.hex"
            };
            return ShowDialogAndGetResult(fileDialog, out path);
        }

        public static bool OpenLabels(out string path)
        {
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                Filter = "Skoroszyt programu Excel (*.xlsx) | *.xlsx"
            };
            return ShowDialogAndGetResult(fileDialog, out path);
        }

        private static bool ShowDialogAndGetResult(FileDialog dialog, out string filePath)
        {
            // ShowDialog returns a nullable bool, and null is treated the same as Cancel.
            bool result = dialog.ShowDialog() ?? false;
            // The path is read only on success, so callers must check the return value before
            // using filePath.
            filePath = result ? dialog.FileName : null;
            return result;
        }

        private static bool ShowDialogAndGetResults(OpenFileDialog dialog, out string[] paths)
        {
            bool result = dialog.ShowDialog() ?? false;
            // Same contract as ShowDialogAndGetResult, but every selected path is returned; when
            // Multiselect is off the array holds one entry.
            paths = result ? dialog.FileNames : null;     
            return result;
        }
    }
}
