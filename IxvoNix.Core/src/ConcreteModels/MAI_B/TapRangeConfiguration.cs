/*
 * Holds one tap range for MAI_B_Model: Id picks its slot (1 to 37) in the encoded table, and
 * RangeLower and RangeUpper are its 16-bit bounds; if the two bounds are equal, the slot reads
 * back as empty.
 */
namespace IxvoNix.Core.ConcreteModels.MAI_B
{
    public class TapRangeConfiguration : ObservableModel
    {
        public int Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }

        /// <summary>
        /// MAI_B_Model neither encodes nor decodes Name.
        /// </summary>
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public ushort RangeLower
        {
            get => rangeLower;
            set => SetProperty(ref rangeLower, value);
        }

        public ushort RangeUpper
        {
            get => rangeUpper;
            set => SetProperty(ref rangeUpper, value);
        }

        private int id;
        private string name;
        private ushort rangeLower;
        private ushort rangeUpper;
    }
}
