/*
 * Configuration model whose device image is the stored Basis plus its header text. Reading runs
 * the base translation and then decodes Header from the last two label pages. Writing deep-clones
 * Basis and encodes Header back into those same two pages. The two track sections and their labels
 * are notifying properties that neither overload here reads or writes.
 */
using Common.Library;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MGA
{
    public class MGA_Model : ConfigurationObject
    {
        /// <summary>
        /// Private parameterless constructor for Newtonsoft.Json to use when deserializing.
        /// </summary>
        [JsonConstructor] private MGA_Model() : base() { }

        public MGA_Model(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent) { }

        private List<Track> sectionOne;
        private List<Track> sectionTwo;
        private string sectionOneLabel;
        private string sectionTwoLabel;

        public List<Track> SectionOne { get => sectionOne; set => SetProperty(ref sectionOne, value); }
        public List<Track> SectionTwo { get => sectionTwo; set => SetProperty(ref sectionTwo, value); }
        public string SectionOneLabel { get => sectionOneLabel; set => SetProperty(ref sectionOneLabel, value); }
        public string SectionTwoLabel { get => sectionTwoLabel; set => SetProperty(ref sectionTwoLabel, value); }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override object Clone()
        {
            MGA_Model clone = (MGA_Model)base.Clone();

            return clone;
        }

        public override void Translate(List<byte[]> rawData)
        {
            base.Translate(rawData);

            // Header spans two label pages: with N configuration half-pages and L labels, it is
            // read from pages N+L-2 and N+L-1, the last two label pages.
            Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + LabelCount - 2], rawData[NumConfigurationHalfPages + LabelCount - 1], 16, 1);
        }

        public override List<byte[]> Translate()
        {
            // Deep clone, so encoding the header never changes Basis itself.
            var result = Basis.DeepClone();

            StandardLabelTranslator.TranslateCopy(Header, 16, 1, result[NumConfigurationHalfPages + LabelCount - 2], result[NumConfigurationHalfPages + LabelCount - 1]);

            return result;
        }
    }
}
