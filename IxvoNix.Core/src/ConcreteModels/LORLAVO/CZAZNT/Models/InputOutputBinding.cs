/*
 * Describes one binding by a header, an optional abbreviation, a module and a track number (each a
 * byte, 0 to 255) and a negation flag. The two text constructors validate their input, while the
 * parameterless one exists for JSON deserialization and checks nothing.
 */
using Common.Library.Attributes;
using IxvoNix.Core.Interfaces;
using System;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    public class InputOutputBinding : ObservableModel
    {
        private string header;
        private string abbreviation;
        private byte module;
        private byte track;
        private bool negation;
        public string Header
        {
            get => header;
            set => SetProperty(ref header, value);
        }

        public string Abbreviation
        {
            get => abbreviation;
            set => SetProperty(ref abbreviation, value);
        }

        public byte Module
        {
            get => module;
            set => SetProperty(ref module, value);
        }

        public byte Track
        {
            get => track;
            set => SetProperty(ref track, value);
        }

        public bool Negation
        {
            get => negation;
            set => SetProperty(ref negation, value);
        }

        /// <summary>
        /// Rejects null, empty or whitespace-only text for either argument with ArgumentException.
        /// The fields are written directly, so construction bypasses SetProperty.
        /// </summary>
        public InputOutputBinding(string headerText, string abbreviationText)
        {
            if (string.IsNullOrWhiteSpace(headerText))
            {
                throw new ArgumentException("Header text cannot be empty");
            }

            if (string.IsNullOrWhiteSpace(abbreviationText))
            {
                throw new ArgumentException("Abbreviation text cannot be empty");
            }


            header = headerText;
            abbreviation = abbreviationText;
        }

        /// <summary>
        /// The abbreviation stays null here. Module, Track and Negation keep their defaults of 0, 0
        /// and false.
        /// </summary>
        public InputOutputBinding(string headerText)
        {
            if (string.IsNullOrWhiteSpace(headerText))
            {
                throw new ArgumentException("Header text cannot be empty");
            }

            header = headerText;
        }

        /// <summary>
        /// Performs no validation, so a deserialized binding can carry a null or blank header.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public InputOutputBinding()
        { }
    }
}
