/*
 * Collects a device's bay-level settings into one observable object: enum choices for execution,
 * logic, schematic and parameter sets, three lists of function-to-track bindings, and
 * per-connector identifier arrays. Field initializers supply the enum defaults, and the
 * constructor then builds the lists and the array, so a new instance is complete without any
 * further call. Every property setter passes through the base SetProperty. The getters hand out
 * the live lists and arrays, so changing an item inside them bypasses those setters.
 */
using Common.Library.Attributes;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.Core.Interfaces;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    /// <summary>
    /// Default bay settings: the 38TE case, the first parameter set for both primary and backup,
    /// and the fixed signal bindings listed below.
    /// </summary>
    public class FieldParametersConfiguration : ObservableModel
    {
        private CZAZ_EXECUTION execution = CZAZ_EXECUTION.CASE_38TE;
        /// <summary>
        /// These have no initializer, so SolidLogicKey and SchematicKey start at the enum's zero
        /// value, unlike Execution and the two sets, which name an explicit default.
        /// </summary>
        private CZAZNT_LOGIC solidLogicKey;
        private CZAZNT_SCHEMATIC schematicKey;
        /// <summary>
        /// Primary and backup both start on FIRST, and nothing in this class keeps them apart or
        /// ties them together.
        /// </summary>
        private SETS primarySet = SETS.FIRST;
        private SETS backupSet = SETS.FIRST;
        /// <summary>
        /// These three lists and the array below are non-null after construction, but their setters
        /// accept null, so later readers cannot rely on them staying non-null.
        /// </summary>
        private List<InputOutputBinding> confirmations;
        private List<InputOutputBinding> control;
        private List<InputOutputBinding> additionalBindings;
        /// <summary>
        /// Each element's length is fixed by its constructor argument, so giving a connector a
        /// different number of places needs a new HardwareConnectorConfiguration rather than a
        /// resize.
        /// </summary>
        private HardwareConnectorConfiguration[] hardwareConfiguration;
        public CZAZ_EXECUTION Execution
        {
            get => execution;
            set => SetProperty(ref execution, value);
        }

        public CZAZNT_LOGIC SolidLogicKey
        {
            get => solidLogicKey;
            set => SetProperty(ref solidLogicKey, value);
        }

        public CZAZNT_SCHEMATIC SchematicKey
        {
            get => schematicKey;
            set => SetProperty(ref schematicKey, value);
        }

        public SETS PrimarySet
        {
            get => primarySet;
            set => SetProperty(ref primarySet, value);
        }

        public SETS BackupSet
        {
            get => backupSet;
            set => SetProperty(ref backupSet, value);
        }

        /// <summary>
        /// Holds 23 entries after construction. Indices 0 to 20 carry the same header and
        /// abbreviation as Control, and only the last two differ.
        /// </summary>
        public List<InputOutputBinding> Confirmations
        {
            get => confirmations;
            set => SetProperty(ref confirmations, value);
        }

        /// <summary>
        /// Also holds 23 entries. The two lists match only up to index 20, so pairing them by index
        /// past that point joins Wo with W1o and Wzz with W2o.
        /// </summary>
        public List<InputOutputBinding> Control
        {
            get => control;
            set => SetProperty(ref control, value);
        }

        /// <summary>
        /// All seven entries share a null Abbreviation, so they can be told apart only by Header or
        /// by position, never by abbreviation.
        /// </summary>
        public List<InputOutputBinding> AdditionalBindings
        {
            get => additionalBindings;
            set => SetProperty(ref additionalBindings, value);
        }

        /// <summary>
        /// Replacing the whole array goes through SetProperty, but writing a value into an
        /// element's Identificators array does not. The default slots hold 3 + 8 + 8 = 19 places in
        /// all.
        /// </summary>
        public HardwareConnectorConfiguration[] HardwareConfiguration
        {
            get => hardwareConfiguration;
            set => SetProperty(ref hardwareConfiguration, value);
        }

        /// <summary>
        /// Field initializers have already run when this body starts, so only the lists and the
        /// connector array are set here. Any binding with blank text throws, which aborts the whole
        /// construction and leaves no instance.
        /// </summary>
        public FieldParametersConfiguration()
        {
            // Feedback bindings, one open and one closed entry per switching device, plus breaker
            // charged (Wzz). Each abbreviation must be non-blank or the constructor throws.
            Confirmations = new List<InputOutputBinding>
            {
                new InputOutputBinding("Zamknięcie odłącznika 1", "O1z"),
                new InputOutputBinding("Otwarcie odłącznika 1", "O1o"),
                new InputOutputBinding("Zamknięcie odłącznika 2", "O2z"),
                new InputOutputBinding("Otwarcie odłącznika 2", "O2o"),
                new InputOutputBinding("Zamknięcie odłącznika 3", "O3z"),
                new InputOutputBinding("Otwarcie odłącznika 3", "O3o"),
                new InputOutputBinding("Zamknięcie odłącznika 4", "O4z"),
                new InputOutputBinding("Otwarcie odłącznika 4", "O4o"),
                new InputOutputBinding("Zamknięcie odłącznika 5", "O5z"),
                new InputOutputBinding("Otwarcie odłącznika 5", "O5o"),
                new InputOutputBinding("Zamknięcie odłącznika 6", "O6z"),
                new InputOutputBinding("Otwarcie odłącznika 6", "O6o"),
                new InputOutputBinding("Zamknięcie uziemnika 1", "U1z"),
                new InputOutputBinding("Otwarcie uziemnika 1", "U1o"),
                new InputOutputBinding("Zamknięcie uziemnika 2", "U2z"),
                new InputOutputBinding("Otwarcie uziemnika 2", "U2o"),
                new InputOutputBinding("Zamknięcie odłączniko-uziemnika 1", "OU1z"),
                new InputOutputBinding("Otwarcie odłączniko-uziemnika 1", "OU1o"),
                new InputOutputBinding("Zamknięcie odłączniko-uziemnika 2", "OU2z"),
                new InputOutputBinding("Otwarcie odłączniko-uziemnika 2", "OU2o"),
                new InputOutputBinding("Zamknięcie wyłącznika", "Wz"),
                new InputOutputBinding("Otwarcie wyłącznika", "Wo"),
                new InputOutputBinding("Zazbrojenie wyłącznika", "Wzz")
            };

            // Mirrors Confirmations except at the end: the breaker has a single close command and
            // two open commands, one per trip coil (W1o, W2o), and no charged entry.
            Control = new List<InputOutputBinding>
            {
                new InputOutputBinding("Zamknięcie odłącznika 1", "O1z"),
                new InputOutputBinding("Otwarcie odłącznika 1", "O1o"),
                new InputOutputBinding("Zamknięcie odłącznika 2", "O2z"),
                new InputOutputBinding("Otwarcie odłącznika 2", "O2o"),
                new InputOutputBinding("Zamknięcie odłącznika 3", "O3z"),
                new InputOutputBinding("Otwarcie odłącznika 3", "O3o"),
                new InputOutputBinding("Zamknięcie odłącznika 4", "O4z"),
                new InputOutputBinding("Otwarcie odłącznika 4", "O4o"),
                new InputOutputBinding("Zamknięcie odłącznika 5", "O5z"),
                new InputOutputBinding("Otwarcie odłącznika 5", "O5o"),
                new InputOutputBinding("Zamknięcie odłącznika 6", "O6z"),
                new InputOutputBinding("Otwarcie odłącznika 6", "O6o"),
                new InputOutputBinding("Zamknięcie uziemnika 1", "U1z"),
                new InputOutputBinding("Otwarcie uziemnika 1", "U1o"),
                new InputOutputBinding("Zamknięcie uziemnika 2", "U2z"),
                new InputOutputBinding("Otwarcie uziemnika 2", "U2o"),
                new InputOutputBinding("Zamknięcie odłączniko-uziemnika 1", "OU1z"),
                new InputOutputBinding("Otwarcie odłączniko-uziemnika 1", "OU1o"),
                new InputOutputBinding("Zamknięcie odłączniko-uziemnika 2", "OU2z"),
                new InputOutputBinding("Otwarcie odłączniko-uziemnika 2", "OU2o"),
                new InputOutputBinding("Zamknięcie wyłącznika", "Wz"),
                new InputOutputBinding("Otwarcie wyłącznika (cewka 1)", "W1o"),
                new InputOutputBinding("Otwarcie wyłącznika (cewka 2)", "W2o")
            };

            // Built with the header-only constructor, so Abbreviation stays null for these
            // entries.
            AdditionalBindings = new List<InputOutputBinding>
            {
                new InputOutputBinding("Kasowanie WWZ z wejścia dwustanowego"),
                new InputOutputBinding("Kasowanie BLZ z wejścia dwustanowego"),
                new InputOutputBinding("Załączenie remontowe z wejścia dwustanowego"),
                new InputOutputBinding("Załączenie lokalne z wejścia dwustanowego"),
                new InputOutputBinding("Wyłączenie lokalne z wejścia dwustanowego"),
                new InputOutputBinding("Załączenie zdalne z wejścia dwustanowego"),
                new InputOutputBinding("Wyłączenie zdalne z wejścia dwustanowego")
            };

            // Three connector slots with 3, 8 and 8 places; each starts with all identifiers at
            // zero.
            HardwareConfiguration = new HardwareConnectorConfiguration[] {
                new HardwareConnectorConfiguration(3),
                new HardwareConnectorConfiguration(8),
                new HardwareConnectorConfiguration(8)
            };
        }
    }
}
