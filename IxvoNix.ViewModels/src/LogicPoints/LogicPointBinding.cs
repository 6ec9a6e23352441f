using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;

namespace IxvoNix.ViewModels.Misc
{
    /// <summary>
    /// The live state of one logic point as shown in a view: the point's definition (null for a
    /// slot the device has no definition for), its number and label, and the state last read
    /// from the device (null while unknown).
    /// </summary>
    public class LogicPointBinding : ObservableModel
    {
        private bool? state;

        public LogicPointDefinition RepresentedPoint { get; }
        public int Number { get; }
        public string Name { get; }

        public bool? State
        {
            get => state;
            set => SetProperty(ref state, value);
        }

        public LogicPointBinding(LogicPointDefinition definition)
            : this(definition, definition.Name)
        {
        }

        public LogicPointBinding(LogicPointDefinition definition, string name)
        {
            RepresentedPoint = definition;
            Number = definition.Number;
            Name = name;
        }

        /// <summary>
        /// A numbered slot without a definition, labelled with its number.
        /// </summary>
        public LogicPointBinding(int number)
        {
            Number = number;
            Name = number.ToString();
        }
    }
}
