/*
 * Input track with a short name, excitation and voltage choices, two duplication flags and two
 * delays. The Parameter attributes carry each setting's allowed choices or bounds.
 */
using Common.Library.Attributes;
using IxvoNix.Core.ConcreteModels.Enums;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG.OTS.Tracks
{
    public class InputTrack : TrackBase
    {
        private string shortName;
        private EXCITEMENT_TYPE excitementType;
        private INPUT_VOLTAGE voltageType;
        private List<PrimitiveTypeBindingHelper<bool>> duplications;

        public string ShortName { get => shortName; set => SetProperty(ref shortName, value); }

        /// <summary>
        /// The attribute lists HIGH and LOW as the two choices; VoltageType below lists DC and AC
        /// the same way.
        /// </summary>
        [Parameter(EXCITEMENT_TYPE.HIGH, EXCITEMENT_TYPE.LOW)]
        public EXCITEMENT_TYPE ExcitementType { get => excitementType; set => SetProperty(ref excitementType, value); }

        [Parameter(INPUT_VOLTAGE.DC, INPUT_VOLTAGE.AC)]
        public INPUT_VOLTAGE VoltageType { get => voltageType; set => SetProperty(ref voltageType, value); }

        public List<PrimitiveTypeBindingHelper<bool>> Duplications { get => duplications; set => SetProperty(ref duplications, value); }

        /// <summary>
        /// Both delays start at 200, and their attributes give bounds of 0 to 65535, the full
        /// ushort range.
        /// </summary>
        private ushort excitementDelay = 200;
        [Parameter(0, ushort.MaxValue)]
        public ushort ExcitementDelay { get => excitementDelay; set => SetProperty(ref excitementDelay, value); }

        private ushort vanishDelay = 200;
        [Parameter(0, ushort.MaxValue)]
        public ushort VanishDelay { get => vanishDelay; set => SetProperty(ref vanishDelay, value); }

        public InputTrack(ConfigurationObject parent, string name, byte address) : base(parent, name, address)
        {
            // The short name follows the address; address 12 gives "WE12".
            ShortName = $"WE{address}";
            // Exactly two duplication flags are created, each a new binding helper.
            Duplications = new List<PrimitiveTypeBindingHelper<bool>>() { new PrimitiveTypeBindingHelper<bool>(), new PrimitiveTypeBindingHelper<bool>() };
        }
    }
}
