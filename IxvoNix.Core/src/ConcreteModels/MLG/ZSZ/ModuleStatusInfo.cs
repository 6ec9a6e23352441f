/*
 * Observable holder for one module's voltage, temperature and status. Each setter passes its
 * property name to SetProperty so bindings see the change. The parameterless constructor leaves 0,
 * 0.0 and false.
 */
using Common.Library;

namespace IxvoNix.Core.ConcreteModels.MLG.ZSZ
{
    public class ModuleStatusInfo : ObservableModel
    {
        /// <summary>
        /// Kept as an unsigned 16-bit number, with no unit or scaling applied here.
        /// </summary>
        private ushort voltage;

        private double temperature;

        private bool status;

        public ushort Voltage
        {
            get
            {
                return voltage;
            }

            set
            {
                SetProperty(ref voltage, value, nameof(Voltage));
            }
        }

        public double Temperature
        {
            get
            {
                return temperature;
            }

            set
            {
                SetProperty(ref temperature, value, nameof(Temperature));
            }
        }

        public bool Status
        {
            get
            {
                return status;
            }

            set
            {
                SetProperty(ref status, value, nameof(Status));
            }
        }

        /// <summary>
        /// Values are filled through the setters after construction.
        /// </summary>
        public ModuleStatusInfo()
        {
        }
    }
}
