/*
 * Turns raw Modbus event reports from the CZAZNT device into readable source and description
 * texts, writing them into the report objects in place. Handle routes each report by its
 * SourceType. System events are named by code, reading the text from the device over the model's
 * connection and caching the answer. General events go through a switch on ModuleId that reads
 * names from the configuration model. Excitation events reuse that switch and also name their
 * eight measured parameters. Reports that are not Modbus reports, or whose source matches no
 * route, come back unchanged, and every lookup reads the CZAZNT_MLG model taken from the view
 * model at construction.
 */
using Common.Library;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;
using IxvoNix.Core.DataIO;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT;
using IxvoNix.ViewModels.Events.Enums;
using IxvoNix.ViewModels.Events.EventReports;
using IxvoNix.ViewModels.Events.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace IxvoNix.ViewModels.Events.Interpreters
{
    /// <summary>
    /// Bound to one device model for its lifetime; the system event cache belongs to the instance
    /// and is only ever added to.
    /// </summary>
    public class CZAZNTEventsInterpreter : IEventInterpreterStrategy
    {
        /// <summary>
        /// Number of bytes at the start of the pair-reversed device reply that come before the
        /// event name text; the name is read from this offset.
        /// </summary>
        private const int FUNCTION_READ_PREAMBLE_LENGTH = 8;
        /// <summary>
        /// ModuleAddress value that, within power delivery module events, marks a user-defined
        /// event looked up by its number instead of the fixed element table.
        /// </summary>
        private const int USER_DEFINED_EVENTS_ID = 0x1d; // 29 (b11101)

        private readonly CZAZNTViewModel _viewModel;
        /// <summary>
        /// Configuration model that supplies module names, I/O lists, bindings, safety modules,
        /// user events and the device connection for every lookup.
        /// </summary>
        private readonly CZAZNT_MLG _model;

        /// <summary>
        /// Maps a system event code to the (source, description) already read from the device; only
        /// successful reads are added, so a code that failed is asked for again on its next report.
        /// </summary>
        private Dictionary<uint, (string, string)> _systemEventsDescriptions = new Dictionary<uint, (string, string)>();

        public CZAZNTEventsInterpreter(Concrete.Modules.MLG.MLGViewModel viewModel)
        {
            // A view model of another type, or null, fails here with ArgumentException before
            // ConfObj is read.
            _viewModel = viewModel as CZAZNTViewModel ?? throw new ArgumentException("Parent object for this strategy must be CZAZNT.");
            _model = viewModel.ConfObj as CZAZNT_MLG ?? throw new ArgumentException("Parent object for this strategy must be CZAZNT.");
        }

        public IEnumerable<EventReport> Handle(IEnumerable<EventReport> incomingEvents)
        {
            // Lazy: each report is interpreted only when the result is enumerated, so device reads
            // for system events happen during enumeration.
            foreach (var eventReport in incomingEvents)
                yield return Handle(eventReport);
        }

        public EventReport Handle(EventReport incomingReport)
        {
            // Reports of other types skip all routing and are returned at the end as they came.
            bool isModbusReport = incomingReport as ModbusEventReport != null;

            if (isModbusReport)
            {
                var report = incomingReport as ModbusEventReport;
                // NONE and ARK both go to the system event lookup by code.
                bool isSereialSource = report.SourceType == ModbusEventSource.NONE || report.SourceType == ModbusEventSource.ARK;
                bool isGeneralSource = report.SourceType == ModbusEventSource.ARZ;
                bool isExcitementsSource = report.SourceType == ModbusEventSource.ARP;

                if (isSereialSource)
                    return HandleSystemEventsReport(report);
                if (isGeneralSource)
                    return HandleGeneralEventsReport(report);
                if (isExcitementsSource)
                {
                    // ARP reports are only interpreted when they also carry parameter values; a
                    // plain ModbusEventReport from ARP falls through and is returned as is.
                    var excitementsReport = incomingReport as ModbusValuesEventReport;
                    if (excitementsReport != null)
                        return HandleExcitementsEventsReport(excitementsReport);
                }
            }

            return incomingReport;
        }

        private EventReport HandleExcitementsEventsReport(ModbusValuesEventReport reportWithParameters)
        {
            // Source and description come from the same ModuleId switch as general events; the
            // report is changed in place and the same object returned.
            var (source, description) = CreateSourceAndDescriptionStringsForExcitementsEvent(reportWithParameters);
            FillParametersNamesDependingOnSourceGroup(reportWithParameters);
            reportWithParameters.Source = source;
            reportWithParameters.Description = description;
            return reportWithParameters;
        }

        private void FillParametersNamesDependingOnSourceGroup(ModbusValuesEventReport reportWithParameters)
        {
            // Only the current and voltage groups get parameter names; reports of other groups
            // keep whatever names and units they already had.
            switch (reportWithParameters.Group)
            {
                case ModbusEventGroup.ARP_GROUP_CURRENT:
                    FillCurrentGroupParametersNames(reportWithParameters);
                    break;
                case ModbusEventGroup.ARP_GROUP_VOLTAGE:
                    FillVoltageGroupParametersNames(reportWithParameters);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes indexes 0 to 7, so Parameters must hold at least eight entries or this throws.
        /// </summary>
        private void FillVoltageGroupParametersNames(ModbusValuesEventReport reportWithParameters)
        {
            reportWithParameters.Parameters[0].Name = "Napięcie UL1";
            reportWithParameters.Parameters[0].Unit = "Un";

            reportWithParameters.Parameters[1].Name = "Napięcie UL2";
            reportWithParameters.Parameters[1].Unit = "Un";

            reportWithParameters.Parameters[2].Name = "Napięcie UL3";
            reportWithParameters.Parameters[2].Unit = "Un";

            reportWithParameters.Parameters[3].Name = "Napięcie U12";
            reportWithParameters.Parameters[3].Unit = "Un";

            reportWithParameters.Parameters[4].Name = "Napięcie U23";
            reportWithParameters.Parameters[4].Unit = "Un";

            reportWithParameters.Parameters[5].Name = "Napięcie U1";
            reportWithParameters.Parameters[5].Unit = "Un";

            reportWithParameters.Parameters[6].Name = "Napięcie U2";
            reportWithParameters.Parameters[6].Unit = "Un";

            reportWithParameters.Parameters[7].Name = "Napięcie Us";
            reportWithParameters.Parameters[7].Unit = "Un";
        }

        /// <summary>
        /// Same eight-slot layout as the voltage group; slot 6 is a ratio with an empty unit and
        /// slot 7 is in amperes.
        /// </summary>
        private void FillCurrentGroupParametersNames(ModbusValuesEventReport reportWithParameters)
        {
            reportWithParameters.Parameters[0].Name = "Prąd IL1";
            reportWithParameters.Parameters[0].Unit = "In";

            reportWithParameters.Parameters[1].Name = "Prąd IL2";
            reportWithParameters.Parameters[1].Unit = "In";

            reportWithParameters.Parameters[2].Name = "Prąd IL3";
            reportWithParameters.Parameters[2].Unit = "In";

            reportWithParameters.Parameters[3].Name = "Prąd I1";
            reportWithParameters.Parameters[3].Unit = "In";

            reportWithParameters.Parameters[4].Name = "Prąd I2";
            reportWithParameters.Parameters[4].Unit = "In";

            reportWithParameters.Parameters[5].Name = "Prąd Is";
            reportWithParameters.Parameters[5].Unit = "In";

            reportWithParameters.Parameters[6].Name = "I2/I1";
            reportWithParameters.Parameters[6].Unit = "";

            reportWithParameters.Parameters[7].Name = "Ipdz";
            reportWithParameters.Parameters[7].Unit = "A";
        }

        private (string, string) CreateSourceAndDescriptionStringsForExcitementsEvent(ModbusValuesEventReport reportWithParameters)
        {
            return CreateSourceAndDescriptionStringsForGeneralEvent(reportWithParameters);
        }

        private EventReport HandleGeneralEventsReport(ModbusEventReport report)
        {
            var (source, message) = CreateSourceAndDescriptionStringsForGeneralEvent(report);
            report.Source = source;
            report.Description = message;
            return report;
        }

        private (string, string) CreateSourceAndDescriptionStringsForGeneralEvent(ModbusEventReport report)
        {
            // ModuleId picks the handler; ids with no case, such as 0x02, 0x0C to 0x0E or anything
            // above 0x0F, give the unknown source with an empty description.
            switch (report.ModuleId)
            {
                case 0x00:
                    return CreateSourceAndDescriptionForSpecialCaseEvent(report);
                case 0x01: // Power delivery module
                    return CreateNameAndDescriptionForPowerDeliveryModule(report);
                case 0x03: // Binary inputs
                    return CreateNameAndDescriptionForInputsModule(report);
                case 0x04: // Binary outputs
                    return CreateNameAndDescriptionForOutputsModule(report);
                case 0x05: // Comm module
                    return ("Moduł komunikacyjny", CreateDescriptionForCommunicationModule(report));
                case 0x06: // Track module
                    // Modules 0x06 to 0x08 share one description format and 0x07 and 0x08 also
                    // share the source text; no messages are passed, so event 4 is described as
                    // "Tor 4 - " for either event type.
                    return ("Moduł wejść typu VAMP", CreateDescriptionForTrackModule(report));
                case 0x07: // Track module
                    return ("Moduł wejść analogowych", CreateDescriptionForTrackModule(report));
                case 0x08: // Track module
                    return ("Moduł wejść analogowych", CreateDescriptionForTrackModule(report));
                case 0x09: // Internal inputs
                    return CreateNameAndDescriptionForInternalInputs(report);
                case 0x0A: // Internal outputs
                    return CreateNameAndDescriptionForInternalOutputs(report);
                case 0x0B: // Safeties
                    return CreateSourceAndDescriptionForSafetyModule(report);
                case 0x0F: // LCD
                    return CreateSourceAndDescriptionForLcd(report);
                default:
                    return ("Nieznane", "");
            }
        }

        private (string, string) CreateSourceAndDescriptionForLcd(ModbusEventReport report)
        {
            // Every LCD event gets the same fixed source and unknown-event text; the report's
            // fields are not read.
            return ("LCD", $"Nieznane zdarzenie");
        }

        private (string, string) CreateSourceAndDescriptionForSpecialCaseEvent(ModbusEventReport report)
        {
            // Matches only group ARZ_GROUP_WYL with phase 0 and TargetFunction 1 to 8; every other
            // module 0 event is unknown.
            bool IsExcitationLine(ModbusEventGroup srcGroup, uint srcPhase, uint srcCode)
                => srcGroup == ModbusEventGroup.ARZ_GROUP_WYL && srcPhase == 0 && srcCode >= 0x01 && srcCode <= 0x08;

            // For TargetFunction 3 this gives source XIO-L3 and a description ending in "linia 3".
            if (IsExcitationLine(report.Group, report.Phase, report.TargetFunction))
                return ($"XIO-L{report.TargetFunction:0}", $"Linia przyspieszająca - linia {report.TargetFunction:0}");

            return ("Nieznane", "");
        }

        private (string, string) CreateNameAndDescriptionForInputsModule(ModbusEventReport report)
        {
            // ModuleAddress is used as a one-based module number: it indexes ModulesNames at
            // moduleUid - 1 and is compared directly with a module's Address.
            int moduleUid = (int)report.ModuleAddress;
            // TargetFunction is a one-based track number; the zero-based value is both the Tracks
            // index and the printed number, so module 5 with no configured name and TargetFunction
            // 3 gives X05-WE02 and reads Tracks[2].
            int trackUid = (int)report.TargetFunction - 1;
            var mwebName = _model.ModulesNames[moduleUid - 1].Prop;
            // A blank configured module name falls back to X plus the two-digit address.
            var modulePrefix = String.IsNullOrWhiteSpace(mwebName) ? $"X{moduleUid:00}" : mwebName;
            var moduleParameterName = $"{modulePrefix}-WE{trackUid:00}";
            var moduleInstance = _model.FindChildrenOfType<CZAZNT_MWE_Model>().FirstOrDefault(x => x.Address == moduleUid);

            // A missing module or a track beyond its list still yields the computed name; only the
            // description becomes unknown.
            if (moduleInstance == null || (trackUid >= moduleInstance.Tracks.Count))
                return (moduleParameterName, $"Nieznane zdarzenie");

            return (moduleParameterName, moduleInstance.Tracks[trackUid].Header.PrintWithFallback("Wejście konfigurowalne"));
        }

        /// <summary>
        /// Mirrors the inputs handler, using SOLVATIX modules, the Y prefix and WY naming.
        /// </summary>
        private (string, string) CreateNameAndDescriptionForOutputsModule(ModbusEventReport report)
        {
            int moduleUid = (int)report.ModuleAddress;
            int trackUid = (int)report.TargetFunction - 1;
            var mwebName = _model.ModulesNames[moduleUid - 1].Prop;
            // Blank names fall back to Y plus the two-digit address, so module 4 with
            // TargetFunction 1 gives Y04-WY00.
            var modulePrefix = String.IsNullOrWhiteSpace(mwebName) ? $"Y{moduleUid:00}" : mwebName;
            var moduleParameterName = $"{modulePrefix}-WY{trackUid:00}";
            var moduleInstance = _model.FindChildrenOfType<CZAZNT_SOLVATIX_Model>().FirstOrDefault(x => x.Address == moduleUid);

            if (moduleInstance == null || (trackUid >= moduleInstance.Tracks.Count))
                return (moduleParameterName, $"Nieznane zdarzenie");

            return (moduleParameterName, moduleInstance.Tracks[trackUid].Header.PrintWithFallback("Wyjście konfigurowalne"));
        }

        private (string, string) CreateNameAndDescriptionForPowerDeliveryModule(ModbusEventReport report)
        {
            // User events are matched on Number equal to TargetFunction; when none matches, the
            // source is empty and the description reads "Nie znaleziono".
            if (report.ModuleAddress == USER_DEFINED_EVENTS_ID)
            {
                var def = _model.UserEventDefinitions.FirstOrDefault(x => x.Number == report.TargetFunction);
                return (def?.Name ?? "", def?.Description ?? "Nie znaleziono");

            }

            // Codes 0x01 to 0x0E are switching elements whose state comes from Phase, and 0x11 to
            // 0x2E are fixed signals; 0x0F, 0x10 and any other code fall to the default.
            switch (report.TargetFunction)
            {
                case 0x01: return SwitchCreateNameAndDescriptionForElement(report.Phase, "O1", "Odłącznik O1");
                case 0x02: return SwitchCreateNameAndDescriptionForElement(report.Phase, "O2", "Odłącznik O2");
                case 0x03: return SwitchCreateNameAndDescriptionForElement(report.Phase, "O3", "Odłącznik O3");
                case 0x04: return SwitchCreateNameAndDescriptionForElement(report.Phase, "O4", "Odłącznik O4");
                case 0x05: return SwitchCreateNameAndDescriptionForElement(report.Phase, "O5", "Odłącznik O5");
                case 0x06: return SwitchCreateNameAndDescriptionForElement(report.Phase, "O6", "Odłącznik O6");
                case 0x07: return SwitchCreateNameAndDescriptionForElement(report.Phase, "Uz1", "Uziemnik Uz1");
                case 0x08: return SwitchCreateNameAndDescriptionForElement(report.Phase, "Uz2", "Uziemnik Uz2");
                case 0x09: return SwitchCreateNameAndDescriptionForElement(report.Phase, "OU1", "Odłączniko-uziemnik OU1");
                case 0x0A: return SwitchCreateNameAndDescriptionForElement(report.Phase, "OU2", "Odłączniko-uziemnik OU2");
                // Example: TargetFunction 0x0B with Phase 2 returns PLC-W1z and "Wyłącznik W1 -
                // zamknięty".
                case 0x0B: return SwitchCreateNameAndDescriptionForElement(report.Phase, "W1", "Wyłącznik W1");
                case 0x0C: return SwitchCreateNameAndDescriptionForElement(report.Phase, "W2", "Wyłącznik W2");
                case 0x0D: return SwitchCreateNameAndDescriptionForElement(report.Phase, "W3", "Wyłącznik W3");
                case 0x0E: return SwitchCreateNameAndDescriptionForElement(report.Phase, "ZN", "Zazbrojenie napędu");
                case 0x11: return ("PLC-Zop", "Zezwolenie na załączenie operacyjne");
                case 0x12: return ("PLC-Zr", "Zezwolenie na załączenie remontowe");
                case 0x13: return ("PLC-C-WWZ", "Kasowanie podtrzymania sygnalizacji");
                case 0x14: return ("PLC-C-BLZ", "Kasowanie podtrzymanie blokady załączenia");
                case 0x15: return ("PLC-SPZ_SP", "Pobudzenie SPZ ze sterownika programowalnego");
                case 0x16: return ("PLC-RN", "Brak zazbrojenia napędu wyłącznika");
                // 0x17 and 0x18 share the source PWR-AW and differ only in description, while 0x19
                // and 0x1A share a description and differ in source.
                case 0x17: return ("PWR-AW", "Awaria zasilacza");
                case 0x18: return ("PWR-AW", "Awaria sprzętowa");
                case 0x19: return ("PLC-COW1", "Brak ciągłości w obwodzie wyłączającym");
                case 0x1A: return ("PLC-COW2", "Brak ciągłości w obwodzie wyłączającym");
                case 0x1B: return ("PLC-COZ", "Brak ciągłości w obwodzie załączającym");
                case 0x1C: return ("PLC-UP", "Uszkodzenie w polu");
                case 0x1D: return ("PLC-GP", "Gotowość pola");
                case 0x1E: return ("PLC-AW", "Wyłączenie awaryjne - stan przekaźnika");
                case 0x1F: return ("PLC-AL", "Alarm");
                case 0x20: return ("PLC-SSC", "Start Synchro-Check");
                case 0x21: return ("PLC-BLZ-ASZ", "Blokada automatyki szyn zbiorczych");
                case 0x22: return ("PLC-ZALr", "Załączenie remontowe");
                case 0x23: return ("PLC-ZALopl", "Załączenie operacyjne lokalne");
                case 0x24: return ("PLC-ZALopz", "Załączenie operacyjne zdalne");
                case 0x25: return ("PLC-BLZ", "Blokada załączenia");
                case 0x26: return ("PLC-WYLaw", "Wyłączenie awaryjne");
                case 0x27: return ("PLC-WYLop", "Wyłączenie operacyjne");
                case 0x28: return ("PLC-WYLopl", "Wyłączenie operacyjne lokalne");
                case 0x29: return ("PLC-WYLopz", "Wyłączenie operacyjne zdalne");
                case 0x2A: return ("PLC-WE_ZALopz", "Wejście dwustanowe załaczenie operacyjne zdalne");
                case 0x2B: return ("PLC-WE_WYLopz", "Wejście dwustanowe wyłaczenie operacyjne zdalne");
                case 0x2C: return ("PLC-WE_ZALr", "Wejście dwustanowe załączenie remontowe");
                case 0x2D: return ("PLC-WE_WYLopl", "Wejście dwustanowe wyłaczenie operacyjne lokalne");
                case 0x2E: return ("PLC-WE_ZALopl", "Wejście dwustanowe załaczenie operacyjne lokalne");
                default: return ("-", "Nieznane zdarzenie");
            }
        }

        private (string, string) SwitchCreateNameAndDescriptionForElement(uint number, string abbreviation, string description)
        {
            // Phase 0 to 3 picks a state suffix for both texts; any other value keeps the bare
            // abbreviation with an unknown description.
            switch (number)
            {
                case 0: return ("PLC-" + abbreviation + "Insp", description + " - stan przejściowy");
                case 1: return ("PLC-" + abbreviation + "o", description + " - otwarty");
                case 2: return ("PLC-" + abbreviation + "z", description + " - zamknięty");
                case 3: return ("PLC-" + abbreviation + "ns", description + " - niezgodność styków");
                default: return ("PLC-" + abbreviation, $"Nieznane zdarzenie");
            }
        }

        private (string, string) CreateNameAndDescriptionForInternalInputs(ModbusEventReport report)
        {
            // TargetFunction is one-based, so a value equal to the input count is still in range
            // and selects the last input.
            if (report.TargetFunction > _model.EmbeddedIO.Inputs.Count)
                return ("WEJ", $"Nieznane zdarzenie");

            int targetInputUid = (int)report.TargetFunction - 1;
            string name = _model.EmbeddedIO.Inputs[targetInputUid].Name;
            string header = _model.EmbeddedIO.Inputs[targetInputUid].Header.PrintWithFallback("Wejście konfigurowalne");

            // An input bound in the confirmation list under module 7 and this track takes its name
            // and header from the binding instead of the input.
            var binding = FindTrackBindingInCollection(_model.FieldParameters.Confirmations, 7, report.TargetFunction);
            if (binding != null)
            {
                bool isConfirmation = _model.FieldParameters.Confirmations.Contains(binding);
                // The new name is the first four characters of the input name, which must
                // therefore be at least four long, followed by the binding's abbreviation; the
                // suffix depends on membership in the confirmation list.
                return (name.Substring(0, 4) + binding.Abbreviation, binding.Header + (isConfirmation ? " - potwierdzenie" : " - sterowanie"));
            }

            return (name, header);
        }

        /// <summary>
        /// Linear scan in collection order: returns the first binding whose Module and Track both
        /// match, or null when none does.
        /// </summary>
        private InputOutputBinding FindTrackBindingInCollection(IEnumerable<InputOutputBinding> bindings, int moduleAddress, uint trackAddress)
        {
            foreach (var binding in bindings)
                if (binding.Module == moduleAddress && binding.Track == trackAddress)
                    return binding;

            return null;
        }

        private (string, string) CreateNameAndDescriptionForInternalOutputs(ModbusEventReport report)
        {
            if (report.TargetFunction > _model.EmbeddedIO.Outputs.Count)
                return ("-", $"Nieznane zdarzenie");

            int targetOutputUid = (int)report.TargetFunction - 1;
            string name = _model.EmbeddedIO.Outputs[targetOutputUid].Name;
            string header = _model.EmbeddedIO.Outputs[targetOutputUid].Header.PrintWithFallback("Wyjście konfigurowalne");

            // Outputs are matched against the control bindings under module 24; the suffix is
            // still chosen by membership in the confirmation list.
            var binding = FindTrackBindingInCollection(_model.FieldParameters.Control, 24, report.TargetFunction);
            if (binding != null)
            {
                bool isConfirmation = _model.FieldParameters.Confirmations.Contains(binding);
                return (name.Substring(0, 4) + binding.Abbreviation, binding.Header + (isConfirmation ? " - potwierdzenie" : " - sterowanie"));
            }

            return (name, header);
        }

        private (string, string) CreateSourceAndDescriptionForSafetyModule(ModbusEventReport report)
        {
            // The first safety module whose FunctionIndex equals TargetFunction is used, so a
            // module at Level 2 reads "Ident - st. 2"; with no match the description is empty.
            SafetyModuleBase mod = _model.SafetyModules.FirstOrDefault(x => x.FunctionIndex == report.TargetFunction);

            if (mod == null)
                return ("Nieznane zabezpieczenie", String.Empty);
            else
                return ($"{mod.Ident} - st. {mod.Level}", $"{mod.Description} - stopień {mod.Level}");
        }

        private string CreateDescriptionForCommunicationModule(ModbusEventReport report)
        {
            // Communication module events are not decoded; each gets the unknown-event text.
            return $"Nieznane zdarzenie";
        }

        private string CreateDescriptionForTrackModule(ModbusEventReport report, string onMessage = "", string offMessage = "")
        {
            // Example: TargetFunction 4 with a START event gives "Tor 4 - " plus onMessage, and
            // any other event type appends offMessage instead.
            return $"Tor {report.TargetFunction} - " + (report.EventType == EVENT_TYPE.START ? onMessage : offMessage);
        }

        private EventReport HandleSystemEventsReport(ModbusEventReport report)
        {
            // Known codes are served from the cache without touching the device.
            if (_systemEventsDescriptions.ContainsKey(report.Code))
            {
                (string source, string description) = _systemEventsDescriptions[report.Code];
                report.Source = source;
                report.Description = description;
            }
            else
            {
                var (source, description) = FetchEventNameAndDescritpionFromDevice(report.Code);
                // A failed read returns nulls, which leaves Source and Description as they arrived
                // and caches nothing.
                if (source != null && description != null)
                {
                    _systemEventsDescriptions.Add(report.Code, (source, description));
                    report.Source = source;
                    report.Description = description;
                }
            }

            return report;
        }

        private (string, string) FetchEventNameAndDescritpionFromDevice(uint code)
        {
            try
            {
                // These two values go to the frame factory as the event-text table address and the
                // receive size.
                const int MODBUSTABLE_ST_EVENTS = 11384;
                const int RX_BUFFER_SIZE = 125;

                // The event code's four bytes, passed through ReverseByPairs, form the payload of
                // a read/write-register request addressed to the device's interface address.
                var request = ModbusFrameFactory.Create(ModbusUtils.ReverseByPairs(BitConverter.GetBytes(code)), _model.Connection.DeviceInterfaceAddress, ModbusAccess.ReadWriteRegister, MODBUSTABLE_ST_EVENTS, RX_BUFFER_SIZE, MODBUSTABLE_ST_EVENTS, 2);
                // Blocks the calling thread until the exchange completes; since this runs inside
                // Handle, enumeration waits on the device for each uncached code.
                byte[] result = _model.Connection.ExchangeReadAsync(request, REQUEST_TYPE.READ, CancellationToken.None).Result;
                return ExtractNameAndDescriptionFromRawData(result);
            }
            catch (Exception ex)
            {
                // Any exception, including one wrapped by Result, is logged with the code as six
                // hex digits and turned into (null, null).
                Reporter.LogError($"Failed to fetch event description for code {code:X6}", ex);
                return (null, null);
            }
        }

        private (string, string) ExtractNameAndDescriptionFromRawData(byte[] fetchedData)
        {
            // The reply is swapped back pair by pair before any text is read.
            byte[] fetchedDataReversed = ModbusUtils.ReverseByPairs(fetchedData);

            // The name runs from offset 8 to the first zero byte and the description from after it
            // to the next zero byte; bytes 'A','B',0,'C','D','E',0 starting at offset 8 put the
            // zeros at 10 and 14, giving name length 2 and description offset 11 with length 3.
            int firstZeroByteOffset = Array.FindIndex(fetchedDataReversed, FUNCTION_READ_PREAMBLE_LENGTH, x => x == 0x00);
            int secondZeroByteOffset = Array.FindIndex(fetchedDataReversed, firstZeroByteOffset + 1, x => x == 0x00);

            int nameLength = firstZeroByteOffset - FUNCTION_READ_PREAMBLE_LENGTH;
            int descriptionLength = secondZeroByteOffset - firstZeroByteOffset - 1;

            int nameOffset = FUNCTION_READ_PREAMBLE_LENGTH;
            int descriptionOffset = firstZeroByteOffset + 1;

            // Both strings are decoded as UTF-8 and trimmed of surrounding whitespace.
            return (Encoding.UTF8.GetString(fetchedDataReversed, nameOffset, nameLength).Trim(), Encoding.UTF8.GetString(fetchedDataReversed, descriptionOffset, descriptionLength).Trim());
        }
    }
}
