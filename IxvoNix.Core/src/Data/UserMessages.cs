/*
 * Holds the Polish texts the application shows to users about connection, configuration, calendar,
 * recording, safety and tool operations. Nothing here formats or translates. Callers read a field
 * and then display it, append a value to it or pass it to string.Format. The first block is const,
 * so its values are compiled into each caller, while the later blocks are writable static fields
 * read at run time, and several of those are typed object rather than string.
 */
namespace IxvoNix.Core.Data
{
    public static class UserMessages
    {
        /// <summary>
        /// Connection status texts: no connection, an attempt in progress, a lost link, a failed
        /// attempt and a device that does not answer.
        /// </summary>
        public const string NoConnection = "Brak połączenia z urządzeniem";
        public const string ConnectionLost = "Połączenie z urządzeniem przerwane";
        public const string ConnectingToDevice = "Łączenie z urządzeniem...";
        public const string FailedToConnect = "Nie udało się połączyć z urządzeniem";
        public const string DeviceDoesNotRespond = "Nie otrzymano odpowiedzi z urządzenia";

        /// <summary>
        /// Generic fallback for an internal application error; the text carries no detail about the
        /// cause.
        /// </summary>
        public const string AppInternalError = "Błąd wewnętrzny aplikacji";

        public const string WriteToFileFail = "Nie udało się zapisać konfiguracji do pliku";

        public const string LogicalTreeFetchSuccess = "Pobieranie struktury logicznej urządzenia zakończone";
        public const string LogicalTreeFetchFail = "Pobieranie struktury logicznej urządzenia zakończone niepowodzeniem";
        public const string LogicalTreeFetchCancelled = "Pobieranie struktury logicznej urządzenia przerwane";

        public const string ReadFromFileFail = "Nie udało się odczytać konfiguracji z pliku";

        /// <summary>
        /// Texts ending in an ellipsis describe an operation still in progress; the matching
        /// finished or failed texts have none.
        /// </summary>
        public const string SavingConfiguration = "Zapisywanie konfiguracji...";

        /// <summary>
        /// Ends with a colon and a space, so a file path can be appended directly with string
        /// concatenation to read as one sentence.
        /// </summary>
        public const string ConfigurationSavedTo = "Konfiguracja została zapisana w: ";
        public const string ConfigurationLoaded = "Konfiguracja została wczytana";
        public const string DefaultConfigurationLoaded = "Domyślna konfiguracja została wczytana";
        public const string DefaultConfigurationLoadFailed = "Nie udało się załadować domyślnej konfiguracji";

        public const string LoadingConfiguration = "Wczytywanie konfiguracji...";

        public const string PathFileInvalid = "Nieprawidłowa ścieżka do pliku";

        public const string ConfigurationExportFail = "Nie udało się wyeksportować konfiguracji do pliku";
        public const string ConfigurationsIncompatible = "Konfiguracje programu oraz urządzenia nie są zgodne";

        /// <summary>
        /// Copying and pasting settings each have a success text and a failure text; the copy
        /// success text refers to the clipboard.
        /// </summary>
        public const string SettingsPasteSuccess = "Poprawnie przekopiowano ustawienia";
        public const string SettingsPasteFail = "Nie udało się przekopiować ustawień";
        public const string SettingsCopySuccess = "Skopiowano ustawienia do schowka";
        public const string SettingsCopyFail = "Nie udało się skopiować ustawień";

        public const string AccessDenied = "Brak uprawnień do wykonania tej operacji";

        /// <summary>
        /// Both access-level texts end in a colon with no trailing space, so any level name
        /// appended after them must bring its own spacing or it will run into the colon.
        /// </summary>
        public const string AccessLevelChangedTo = "Zmieniono poziom uprawnień na:";
        public const string LoggedIntoDevice = "Zalogowano do urządzenia";
        public const string CurrentAccessLevel = "Aktualny poziom uprawnień:";

        /// <summary>
        /// Autocalibration has four state texts (completed, cancelled, failed and in progress) plus
        /// a prompt asking the user for a reference value.
        /// </summary>
        public const string AutocalibrationRunToCompletion = "Autokalibracja zakończona";
        public const string AutocalibrationCancelled = "Autokalibracja przerwana";
        public const string AutocalibrationFaulted = "Autokalibracja zakończona niepowodzeniem";
        public const string AutocalibrationInProgress = "Autokalibracja w toku...";
        public const string SetReferenceValue = "Podaj wartość referencyjną";

        /// <summary>
        /// Calendar fetching and calendar writing follow the same pattern of in progress, finished,
        /// interrupted and failed, so the two blocks can be edited side by side.
        /// </summary>
        public const string CalendarConfigurationFetchingInProgress = "Pobieranie kalendarza...";
        public const string CalendarConfigurationFetchingFinished = "Kalendarz pobrany";
        public const string CalendarConfigurationFetchingInterrputed = "Pobieranie konfiguracji kalendarza zostało przerwane";
        public const string CalendarConfigurationFetchingFailed = "Pobieranie konfiguracji kalendarza nie powiodło się";

        public const string CalendarConfigurationWritingInProgress = "Zapisywanie kalendarza...";
        public const string CalendarConfigurationWritingFinished = "Kalendarz zapisany";
        public const string CalendarConfigurationWritingInterrputed = "Zapisywanie konfiguracji kalendarza zostało przerwane";
        public const string CalendarConfigurationWritingFailed = "Zapisywanie konfiguracji kalendarza nie powiodło się";

        public const string CalendarEntriesLimitExceeded = "Podana liczba przekracza maksymalną liczbę wpisów";

        /// <summary>
        /// Import failures are split by cause: a general failure, a bad file header, incomplete
        /// content, a corrupted file, a configuration for another module or device type, and any
        /// other error during import.
        /// </summary>
        public const string FailedToImportConfigurationFromFile = "Nie udało się wczytać konfiguracji z pliku";
        public const string FailedToImportConfigurationFromFileInvalidHeader = "Nie udało sie wczytać konfiguracji, nieprawidłowy nagłówek pliku";
        public const string FailedToImportConfigurationFromFileInvalidContent = "Plik nie zawiera pełnej konfiguracji";
        public const string FailedToImportConfigurationFromFileCorrupted = "Plik uszkodzony";
        public const string FailedToImportConfigurationFromFileModuleTypeMismatch = "Konfiguracja z pliku niezgodna z modułem docelowym";
        public const string FailedToImportConfigurationFromFileDeviceTypeMismatch = "Konfiguracja z pliku niezgodna z urządzeniem docelowym";
        public const string FailedToImportConfigurationFromFileError = "Błąd podczas importowania konfiguracji";

        public const string ModulesListFetchInProgress = "Pobieranie listy modułów";

        public const string ConfigurationReadCancelled = "Przerwano pobieranie konfiguracji";
        public const string ConfigurationReadFinished = "Pobieranie konfiguracji zakończone";
        public const string ConfigurationReadModuleFailed = "Błąd w czasie pobierania konfiguracji modułu";

        public const string ModuleVersionsFetchFailed = "Pobieranie wersji oprogramowania modułów zakończone niepowodzeniem";
        public const string ModuleVersionsFetchCancelled = "Pobieranie wersji oprogramowania modułów przerwane";

        /// <summary>
        /// Generic file write and read outcome texts that include no file name; a caller that wants
        /// to show the path must append it.
        /// </summary>
        public const string FileWrittenSuccessfully = "Zapisywanie do pliku zakończone";
        public const string FileWrittenFail = "Zapisywanie do pliku zakończone niepowodzeniem";

        public const string FileReadSucessfully = "Wczytywanie danych z pliku zakończone";
        public const string FileReadFail = "Wczytywanie danych z pliku zakończone niepowodzeniem";
        
        public const string PercentDone = "Wykonano";

        /// <summary>
        /// Dialog title. The PLC texts that follow cover reading the program from the device, two
        /// confirmation questions for upload and reset, and the upload outcome.
        /// </summary>
        public const string PlcProgramInfoDialogName = "Zapis/Odczyt programu PLC";
        public const string PlcProgramReadFailed = "Odczyt programu PLC z urządzenia zakończony niepowodzeniem";
        public const string PlcProgramReadSucessfull = "Odczyt programu PLC z urządzenia zakończony";
        /// <summary>
        /// Both confirmation texts end by asking whether to continue, so they fit a dialog that
        /// waits for a yes or no answer.
        /// </summary>
        public const string PlcProgramUploadUserConfirmation = "Program zostanie zapisany do urządzenia. Kontynuować?";
        public const string PlcProgramResetConfirmation = "Program PLC w urządzeniu zostanie skasowany. Kontynuować?";
        public const string PlcProgramUploadSuccessfull = "Zapisywanie programu PLC w urządzeniu zakończone";
        public const string PlcProgramUploadFailed = "Zapisywanie programu PLC w urządzeniu zakończone niepowodzeniem";

        /// <summary>
        /// From here on the fields are static and not readonly, so any code can reassign them at
        /// run time and every later reader sees the new text. Unlike the constants above, their
        /// values are not copied into callers at compile time.
        /// </summary>
        public static string ReporterTriggerFailedNoResponse = "Wyzwalanie rejestratora zakończone niepowodzeniem";
        public static string RecorderTriggerSuccessfull = "Rejestrator wyzwolony";
        public static string ResetPointerFailedNoResponse = "Reset wskaźnika zapisu zakończony niepowodzeniem";
        public static string ResetPointerSuccessfull = "Reset wskaźnika zapisu zakończony";
        /// <summary>
        /// Recorder texts: triggering the recorder, resetting the write pointer, and downloading
        /// the last recording, sector data, recordings info and a selected recording, each with its
        /// own outcome messages.
        /// </summary>
        public static string LastRecordDownloadInProgress = "Pobieranie danych ostatniej rejestracji...";
        public static string LastRecordDownloadSuccessfull = "Pobrano dane ostatniej rejestracji";
        public static string LastRecordDownloadCancelled = "Pobieranie ostatniej rejestracji przerwane";
        public static string LastRecordDownloadFailed = "Pobranie ostatniej rejestracji zakończone niepowodzeniem";
        public static string SectorDataDownloadCancelled = "Pobieranie danych z sektora przerwane";
        public static string SectorDataDownloadFailed = "Pobieranie danych sektora zakończone niepowodzeniem";
        public static string RecordingsInfoDownloadInProgress = "Pobieranie informacji o rejestracjach...";
        public static string RecordingsInfoDownloadSuccessfull = "Pobieranie informacji o rejestracjach zakończone";
        public static string RecordingsInfoDownloadCancelled = "Pobieranie informacji o rejestracjach przerwane.";
        /// <summary>
        /// These two failure texts put their cause in the same string, one for no answer from the
        /// device and one for an invalid data format in the last recording.
        /// </summary>
        public static string RecordingsInfoDownloadFailedNoResponse = "Pobieranie informacji o rejestracjach zakończone niepowodzeniem. Nie otrzymano odpowiedzi z urządzenia";
        public static string RecordingsInfoDownloadFailedBadFormat = "Pobieranie informacji o rejestracjach zakończone niepowodzeniem. Nieprawidłowy format danych ostatniej rejestracji";
        public static string SelectedRecordingDownloadCancelled = "Pobieranie wybranej rejestracji przerwane";
        public static string SelectedRecordingDownloadFailed = "Pobranie ostatniej rejestracji zakończone niepowodzeniem";


        public static string InvalidPassowrd = "Podane hasło jest nieprawidłowe";

        public static string ScanOperationFinished = "Operacja wyszukiwania zakończona";
        public static string ScanOperationFailed = "Operacja wyszukiwania zakończona niepowodzeniem";
        public static string ScanOperationCancelled = "Operacja wyszukiwania przerwana";



        /// <summary>
        /// Connection input validation: an invalid port, a missing IP address, and an IP address
        /// whose format is wrong.
        /// </summary>
        public static string SelectedPortInvalid = "Wybrany port jest nieprawidłowy";
        public static string SelectedIpAddressEmpty = "Nie podano prawidłowego adresu IP";
        public static string SelectedIpAddressFormatInvalid = "Format podanego adresu IP jest nieprawidłowy";
        
        /// <summary>
        /// Label export and import texts; the exported-to text ends in a colon with no space before
        /// the file path that gets appended.
        /// </summary>
        public static string LabelsExportFailed = "Nie udało się wyeksportować tekstów urządzenia";
        public static string LabelsExportedTo = "Teksty wyeksportowano do pliku:";
        /// <summary>
        /// Typed object, not string, so assigning it to a string variable needs ToString or a cast,
        /// while string concatenation accepts it as it is.
        /// </summary>
        public static object LabelsImportFailedToModule = "Nie udało się zaimportować tekstów do modułu";
        public static string LabelsImportFailed = "Nie udało się zaimportować tekstów urządzenia";
        public static string SaveCurrentConfiguratioQuestion = "Zapisać obecną konfigurację?";

        /// <summary>
        /// File selection checks: a path that is not valid, and a chosen file that does not exist.
        /// </summary>
        public static string FilePathInvalid = "Niewłaściwa ścieżka do pliku";
        public static string FileDoesNotExists = "Wybrany plik nie istnieje";

        public static string ModuleNotResponded = "Moduł nie odpowiedział";
        public static string OpenConnectionFailed = "Nie udało się otworzyć połączenia";
        /// <summary>
        /// Calendar entry problems: an entry that could not be added, with a hint to change bank,
        /// day or month, and an entry that already exists for the given time.
        /// </summary>
        public static string AddEntryToCalendarFailedTryBankChange = "Nie udało się dodać wpisu, spróbuj zmienić bank/dzień/miesiąc";
        public static string CalendarEntryForTimeAlreadyExists = "Istnieje już wpis dla podanego czasu";
        public static string VoltageMustBeGreaterThanZero = "Napięcie musi mieć wartość większą od zera";
        public static string EntriesLimitExceeded = "Przekroczono maksymalną liczbę wpisów";

        /// <summary>
        /// Success and failure pairs for writing the time to a module, sending a command to the
        /// device and resetting a counter, plus a text for a counter that cannot be reset at all.
        /// </summary>
        public static string WriteTimeToModuleFailed = "Nie udało się zapisać czasu do modułu";
        public static string WriteTimeToModuleSuccessfull = "Czas został zapisany do modułu";

        public static string SendCommandToDeviceFailed = "Nie udało się wysłać komendy do urządzenia";
        public static string SendCommandToDeviceSuccessfull = "Komenda wysłana do urządzenia";

        public static string ResetCounterFailed = "Nie udało się zresetować licznika.";
        public static string ResetCounterSuccessfull = "Licznik zresetowany";
        public static string ResetCounterImpossible = "Nie można zresetować licznika";

        public static string MeasurementsConfigurationSaveSuccessfull = "Zapisywanie konfiguracji pomiarow zakończone";
        public static string MeasurementsConfigurationSaveFailed = "Zapisywanie konfiguracji pomiarow zakończone niepowodzeniem";
        public static string MeasurementsConfigurationReadSuccessfull = "Wczytywanie konfiguracji pomiarow zakończone";
        public static string MeasurementsConfigurationReadFailed = "Wczytywanie konfiguracji pomiarow zakończone niepowodzeniem";

        public static string AutomationConfigurationWriteSuccessfull = "Konfiguracja automatyki została zapisana";
        public static string AutomationConfigurationWriteFailed = "Nie udało się zapisać konfiguracji automatyki";
        public static string AutomationConfigurationWriteInProgress = "Zapisywanie konfiguracji automatyki...";
        public static string AutomationConfigurationReadFailed = "Nie udało się pobrać konfiguracji automatyki";
        public static string AutomationConfigurationReadInProgress = "Odczytywanie konfiguracji automatyki...";
        /// <summary>
        /// Contains a {0} placeholder, so it must go through string.Format with one argument.
        /// Formatting it with no arguments throws FormatException, and showing it unformatted
        /// displays the braces.
        /// </summary>
        public static string AutomationConfigurationReadSuccessfullInterpolation = "Konfiguracja automatyki {0} odświeżona";


        public static string RecordingFileDownloadFailed = "Pobieranie pliku zakończone niepowodzeniem";
        public static string RecordingFileDownloadSuccessfull = "Zakończono pobieranie pliku";

        public static string NoRecorderSelected = "Nie wybrano żadnego rejestratora";

        /// <summary>
        /// Event counter texts come as two success and failure pairs, one for refreshing the values
        /// and one for writing them.
        /// </summary>
        public static string EventsCountersRefreshSuccessfull = "Wartości liczników zdarzeń odświeżone";
        public static string EventsCountersRefreshFailed = "Nie udało się odświeżyć liczników zdarzeń";

        public static string EventsCountersWriteSuccessfull = "Wartośći liczników zdarzeń zapisane";
        public static string EventsCountersWriteFailed = "Nie udało się zapisać liczników zdarzeń";

        /// <summary>
        /// Single failure texts for changing a relay state, writing hex data and starting an
        /// external application; none has a matching success text here.
        /// </summary>
        public static string RelayStateChangeFailed = "Nie udało się zmienić stanu przekaźnika";

        public static string HexDataFileWriteFailed = "Nie udało się zapisać danych";

        public static string ToolApplicationRunFailed = "Nie udało się uruchomić aplikacji";

        public static string FeatureNotImplemented = "Ta funkcja nie jest jeszcze zaimplementowana";

        /// <summary>
        /// Refusals before writing or resetting: a general write refusal, no configuration to
        /// reset, a connection error during reset, no module chosen for testing, and a write
        /// blocked until the whole configuration has been fetched.
        /// </summary>
        public static string CannotWriteToDevice = "Nie można zapisać do urządzenia.";
        public static string CannotResetConfigurationNoModule = "Brak konfiguracji do zresetowania";
        public static string CannotResetConfigurationNoConnection = "Nie można zresetować konfiguracji, błąd połączenia";

        public static string NoModuleToTest = "Nie wybrano modułu do przetestowania";

        public static string CannotWriteConfigurationNotFetched = "Nie można przeprowadzić zapisu jeżeli nie została pobrana cała konfiguracja.";

        /// <summary>
        /// Refused automation and safety writes both tell the user to save the device configuration
        /// instead.
        /// </summary>
        public static string CannotWriteAutomationConfiguration = "Nie można zapisać konfiguracji tej automatyki, zapisz konfigurację urządzenia";
        public static string CannotWriteSafetyConfiguration = "Nie można zapisać konfiguracji tego zabezpieczenia, zapisz konfigurację urządzenia";

        /// <summary>
        /// Typed object and ending in a colon with no space, so a file path appended by
        /// concatenation follows directly after the colon.
        /// </summary>
        public static object EventsWrittenToFile = "Zdarzenia zostały zapisane do pliku:";
        public static string EventsWriteToFileFailed = "Zapisywanie zdarzeń do pliku zakończone niepowodzeniem";

        public static object DeviceConfigurationLoadSuccessfullName = "Załadowano konfigurację urządzenia";
        public static object ModuleConfigurationLoadSuccessfullName = "Załadowano konfigurację modułu";

        /// <summary>
        /// Safety level and safety module editing: added and removed texts for each, a type
        /// mismatch for levels, and a refusal once the maximum number of safety modules is reached.
        /// </summary>
        public static string SafetyLevelRemoved = "Stopień został usunięty";
        public static string SafetyLevelAdded = "Dodano nowy stopień";
        public static string SafetyLevelTypeMismatch = "Niezgodny typ zebezpieczeń";

        public static string SafetyModuleAdded = "Nowy moduł dodany";
        public static string SafetyModuleRemoved = "Moduł usunięty";
        public static string SafetyModulesLimitExceeded = "Nie można dodać modułu, osiągnieto maksymalną liczbę zabezpieczeń";

        /// <summary>
        /// Safety configuration write and read each have failure, success and in-progress texts.
        /// Like the automation one, the read success text takes one argument through a {0}
        /// placeholder.
        /// </summary>
        public static string SafetyConfigurationWriteFailed = "Zapis konfiguracji zabezpieczenia zakończony niepowodzeniem";
        public static string SafetyConfigurationWriteSuccessfull = "Zapis konfiguracji zabezpieczenia zakończony";
        public static string SafetyConfigurationWriteInProgress = "Zapisywanie konfiguracji zabezpieczenia...";

        public static string SafetyConfigurationReadInProgress = "Odczytywanie konfiguracji zabezpieczenia...";
        public static string SafetyConfigurationReadFailed = "Odczyt konfiguracji zabezpieczenia zakończony niepowodzeniem";
        public static string SafetyConfigurationReadSuccessfullInterpolation = "Konfiguracja zabezpieczenia {0} odświeżona";

        public static string SafetyConfigurationResetToDefaultFailed = "Wczytywanie domyślnej konfiguracji zakończone niepowodzeniem";
        public static string SafetyConfigurationResetToDefaulSuccessfull = "Wczytano domyślną konfigurację zabezpieczenia";

        /// <summary>
        /// External configurator tool texts: a download failure, a yes/no question shown when the
        /// tool is not found, its display name, and in-progress texts for downloading and starting.
        /// </summary>
        public static string WiznetToolDownloadFailed = "Pobieranie narzędzia WizNet Configurator zakończone niepowodzeniem";
        public static string WiznetNotFoundDownloadQuestion = "Nie znaleziono konfiguratora WizNet. Pobrać potrzebne pliki?";
        public static string WiznetToolName = "Konfigurator WizNet";

        public static string WiznetToolDownloadInProgress = "Pobieranie narzędzia WizNet Configurator";
        public static string ToolStartingInProgress = "Uruchamianie...";
        public static string FilesDownload = "Pobieranie...";

        public static string ExecutableFileNotFound = "Nie znaleziono odpowiedniego pliku wykonywalnego";

        /// <summary>
        /// The remote desktop tool texts mirror the configurator ones: a download failure, a
        /// display name and a yes/no download question when the application is not found locally.
        /// </summary>
        public static string AnydeskToolDownloadFailed = "Pobieranie narzędzia AnyDesk zakończone niepowodzeniem";
        public static string AnydeskToolName = "Pulpit zdalny";
        public static string AnydeskNotFoundDownloadQuestion = "Nie znaleziono aplikacji lokalnie. Pobrać potrzebne pliki?";

        public static string TestRoutineForDeviceNotFound = "Nie znaleziono procedury testowej dla obecnego urządzenia";
        public static string DisconnectWithDeviceSuccessfull = "Rozłączono z urządzeniem";
        public static string DisconnectWithDeviceFailed = "Nie udało się rozłączyć z urządzeniem";
        public static string ConnectWithDeviceSuccessfull = "Połączono z urządzeniem";
        public static string ConnectWithDeviceFailed = "Nie udało się ponownie połączyć z urządzeniem";

        public static string ExportIecPointsInProgress = "Eksportowanie kodów IEC...";
        public static string ExportIecPointsFinished = "Kody IEC zostały wyeksportowane do pliku.";
        public static string ExportIecPointsFailed = "Nie udało się wyeksportować kodów IEC.";
        public static object AddDeviceFailed = "Nie udało sie dodać urządzenia";
        public static object AddModuleFailed = "Nie udało sie dodać modułu";
        /// <summary>
        /// The remaining single texts cover writing an order, adding and removing calendar entries,
        /// opening a connection, module configuration fetch progress, loading the recent
        /// configuration from file, module reset, the presence list and analog module
        /// initialization.
        /// </summary>
        public static string OrderWriteSuccessfull = "Rozkaz zapisany poprawnie.";
        public static string OrderWriteFailed = "Nie udało się zapisać rozkazu.";
        public static string CalendarEntryAdded = "Dodano nowy wpis";
        public static string CalendarEntriesRemoved = "Wpisy zostały usunięte";
        public static string CalendarEntryRemoved = "Wpis został usunięty";
        public static string FailedToOpenConnection = "Nie udało się nawiązać połączenia";
        /// <summary>
        /// Ends in a colon with no trailing space or value, so a percentage appended by the caller
        /// needs its own spacing.
        /// </summary>
        public static string FetchingModuleConfigurationPercent = "Pobieranie konfiguracji:";
        public static string RecentConfigurationLoadedFromFile = "Załadowano ostatnią konfigurację z pliku";
        public static string ModuleResetSuccessfull = "Wykonano reset modułu";
        public static string ModuleResetFailed = "Nie udało się wykonać resetu modułu";
        public static string PresenceListCreationSuccessfull = "Wykonano nową listę obecności";
        public static string PresenceListCreationFailed = "Nie udało się wykonać nowej listy obecności";
        public static string AnalogModuleInitializationSuccessfull = "Zainicjalizowano moduł analogowy.";
        public static string AnalogModuleInitializationFailed = "Nie udało się zainicjalizować modułu analogowego.";
    }
}
