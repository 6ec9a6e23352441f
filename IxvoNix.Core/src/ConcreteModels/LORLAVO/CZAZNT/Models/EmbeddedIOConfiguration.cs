/*
 * Builds a fixed catalogue of built-in tracks for one parent device: sixteen inputs as MWETrack
 * and ten outputs as SOLVATIXTrack or its LevelImpulseSOLVATIXTrack subtype. Every track gets the
 * same parent, a connector-prefixed identifier, a short symbol, a sequential number, a display
 * header and a connector name. The constructor checks the parent type first and only then fills
 * both lists through the public setters, so both assignments go through the inherited SetProperty.
 * After construction either list can be replaced whole.
 */
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks;
using System.Collections.Generic;
using System;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    /// <summary>
    /// Holds the built-in input and output tracks of a CZAZNT_MLG device, built once in the
    /// constructor with fixed names, numbers and connectors.
    /// </summary>
    public class EmbeddedIOConfiguration : ObservableModel
    {
        /// <summary>
        /// Equals the number of entries in the Inputs list, and it is also the number given to the
        /// last input, PWR-START.
        /// </summary>
        public const int NUMBER_OF_INPUT_TRACKS = 16;
        /// <summary>
        /// Equals the number of entries in the Outputs list, and it is also the number given to the
        /// last output, WY04. WE07 in the input list takes its number from it as well, so WE07 gets
        /// 10.
        /// </summary>
        public const int NUMBER_OF_OUTPUT_TRACKS = 10;

        private List<MWETrack> inputs;
        private List<SOLVATIXTrack> outputs;
        /// <summary>
        /// The setter takes any list, so a list assigned later is not bound to
        /// NUMBER_OF_INPUT_TRACKS entries or to the numbering set up in the constructor.
        /// </summary>
        public List<MWETrack> Inputs
        {
            
            get => inputs;
            set => SetProperty(ref inputs, value);
        }

        /// <summary>
        /// Holds SOLVATIXTrack references, so the level-impulse outputs built in the constructor
        /// sit here under their base type. The setter accepts a list of any length.
        /// </summary>
        public List<SOLVATIXTrack> Outputs
        {
           
            get => outputs;
            set => SetProperty(ref outputs, value);
        }

        public EmbeddedIOConfiguration(ConfigurationObject parent)
        {
            // Only a CZAZNT_MLG parent is accepted; any other type, including null, throws
            // before any track is created.
            if (!(parent is CZAZNT_MLG))
            {
                throw new ArgumentException("Invalid parent type.");
            }

            // Inputs are numbered 1 to 16 with no gaps. WE07 resolves to 10 and START resolves to
            // 16 through the constants. Only WE01 to WE08 leave IsFunctionConfigurable at its
            // default. Every other input sets it to false and gets a fixed role: circuit
            // continuity checks, auxiliary voltages or power-supply signals.
            Inputs = new List<MWETrack>
            {
                new MWETrack(parent, "X1Z-COZ", "COZ", 1) { Header = "Kontrola ciągłości w obwodzie załączającym (COZ)", IsFunctionConfigurable = false, ConnectorName = "X1Z" },
                new MWETrack(parent, "X1Z-COW1", "COW1", 2) { Header = "Kontrola ciągłości w obwodzie wyłączającym (COW1)", IsFunctionConfigurable = false, ConnectorName = "X1Z" },
                new MWETrack(parent, "X2Z-COW2", "COW2", 3) { Header = "Kontrola ciągłości w obwodzie wyłączającym (COW2)", IsFunctionConfigurable = false, ConnectorName = "X2Z"},
                new MWETrack(parent, "X1Z-WE01", "WE01", 4) { Header = "Wejście konfigurowalne", ConnectorName = "X1Z"},
                new MWETrack(parent, "X1Z-WE02", "WE02", 5) { Header = "Wejście konfigurowalne", ConnectorName = "X1Z"},
                new MWETrack(parent, "X1Z-WE03", "WE03", 6) { Header = "Wejście konfigurowalne", ConnectorName = "X1Z"},
                new MWETrack(parent, "X1Z-WE04", "WE04", 7) { Header = "Wejście konfigurowalne", ConnectorName = "X1Z"},
                new MWETrack(parent, "X1Z-WE05", "WE05", 8) { Header = "Wejście konfigurowalne", ConnectorName = "X1Z"},
                new MWETrack(parent, "X1Z-WE06", "WE06", 9) { Header = "Wejście konfigurowalne", ConnectorName = "X1Z"},
                new MWETrack(parent, "X1Z-WE07", "WE07", NUMBER_OF_OUTPUT_TRACKS) { Header = "Wejście konfigurowalne", ConnectorName = "X1Z"},
                new MWETrack(parent, "X1Z-WE08", "WE08", 11) { Header = "Wejście konfigurowalne", ConnectorName = "X1Z"},
                new MWETrack(parent, "X1Z-Up1", "UP1", 12) { Header = "Napięcie pomocnicze Up1", IsFunctionConfigurable = false, ConnectorName = "X1Z"},
                new MWETrack(parent, "X2Z-Up2", "UP2", 13) { Header = "Napięcie pomocnicze Up2", IsFunctionConfigurable = false, ConnectorName = "X2Z"},
                new MWETrack(parent, "PWR-CFG", "CFG", 14) { Header = "Wykonanie zasilacza", IsFunctionConfigurable = false, ConnectorName = "PWR"},
                new MWETrack(parent, "PWR-GOOD", "GOOD", 15) { Header = "Sygnalizacja poprawności napięć zasilających i wtórnych", IsFunctionConfigurable = false, ConnectorName = "PWR"},
                new MWETrack(parent, "PWR-START", "START", NUMBER_OF_INPUT_TRACKS) { Header = "Sygnalizacja napięcia zasilającego", IsFunctionConfigurable = false, ConnectorName = "PWR"}
            };

            // Outputs are numbered 1 to 10. Z, W1 and W2 are created as LevelImpulseSOLVATIXTrack.
            // Only WY01 to WY04 leave IsFunctionConfigurable at its default. The other six outputs
            // are fixed-function and set it to false.
            Outputs = new List<SOLVATIXTrack>
            {
                new LevelImpulseSOLVATIXTrack(parent, "X1Z-Z", "Z", 1) { Header = "Wyjście załącz", IsFunctionConfigurable = false, ConnectorName = "X1Z"},
                new LevelImpulseSOLVATIXTrack(parent, "X1Z-W1", "W1", 2) { Header = "Wyjście wyłącz W1", IsFunctionConfigurable = false, ConnectorName = "X1Z"},
                new LevelImpulseSOLVATIXTrack(parent, "X2Z-W2", "W2", 3) { Header = "Wyjście wyłącz W2", IsFunctionConfigurable = false, ConnectorName = "X2Z"},
                new SOLVATIXTrack(parent, "X2Z-AL\t", "AL", 4) { Header = "Wyjście sygnału \"alarm\"", IsFunctionConfigurable = false, ConnectorName = "X2Z"},
                new SOLVATIXTrack(parent, "X2Z-UP\t", "UP", 5) { Header = "Wyjście sygnału \"uszkodzenie w polu\"", IsFunctionConfigurable = false, ConnectorName = "X2Z"},
                new SOLVATIXTrack(parent, "X2Z-AW", "AW", 6) { Header = "Wyjście sygnału \"awaryjne wyłączenie\"", IsFunctionConfigurable = false, ConnectorName = "X2Z"},
                new SOLVATIXTrack(parent, "X2Z-WY01", "WY01", 7) { Header = "Wyjście konfigurowalne", ConnectorName = "X2Z"},
                new SOLVATIXTrack(parent, "X2Z-WY02", "WY02", 8) { Header = "Wyjście konfigurowalne", ConnectorName = "X2Z"},
                new SOLVATIXTrack(parent, "X2Z-WY03", "WY03", 9) { Header = "Wyjście konfigurowalne", ConnectorName = "X2Z"},
                new SOLVATIXTrack(parent, "X2Z-WY04", "WY04", NUMBER_OF_OUTPUT_TRACKS) { Header = "Wyjście konfigurowalne", ConnectorName = "X2Z"}
            };
        }
    }
}
