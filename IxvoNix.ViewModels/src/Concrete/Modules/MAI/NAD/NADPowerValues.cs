/*
 * Holds one set of power readings for binding: four unsigned power values, three signed angle
 * differences and a total, each starting at 0. Every property setter writes its field through
 * SetProperty from ObservableModel. The values are independent of each other, so the total is not
 * computed from the phase values here and must be set by whoever fills the model.
 */
using IxvoNix.Core;

namespace IxvoNix.ViewModels.Concrete.Modules.MAI.NAD
{
    public class NADPowerValues : ObservableModel
    {
        private ushort alternatingPowerP1 = 0;
        private ushort alternatingPowerP2 = 0;
        private ushort alternatingPowerP3 = 0;
        private ushort alternatingPowerP4 = 0;

        /// <summary>
        /// Angle differences are signed, so unlike the power values they can be negative, and there
        /// are three of them against four powers.
        /// </summary>
        private short alternatingAngleDiffP1 = 0;
        private short alternatingAngleDiffP2 = 0;
        private short alternatingAngleDiffP3 = 0;

        /// <summary>
        /// The total is stored on its own and is not kept in step with the values above.
        /// </summary>
        private ushort alternatingPowerTotal = 0;

        public ushort AlternatingPowerP1 { get => alternatingPowerP1; set => SetProperty(ref alternatingPowerP1, value); }
        public ushort AlternatingPowerP2 { get => alternatingPowerP2; set => SetProperty(ref alternatingPowerP2, value); }
        public ushort AlternatingPowerP3 { get => alternatingPowerP3; set => SetProperty(ref alternatingPowerP3, value); }
        public ushort AlternatingPowerP4 { get => alternatingPowerP4; set => SetProperty(ref alternatingPowerP4, value); }
        public short AlternatingAngleDiffP1 { get => alternatingAngleDiffP1; set => SetProperty(ref alternatingAngleDiffP1, value); }
        public short AlternatingAngleDiffP2 { get => alternatingAngleDiffP2; set => SetProperty(ref alternatingAngleDiffP2, value); }
        public short AlternatingAngleDiffP3 { get => alternatingAngleDiffP3; set => SetProperty(ref alternatingAngleDiffP3, value); }

        public ushort AlternatingPowerTotal { get => alternatingPowerTotal; set => SetProperty(ref alternatingPowerTotal, value); }
    }
}
