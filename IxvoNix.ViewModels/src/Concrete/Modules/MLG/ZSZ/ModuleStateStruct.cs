using IxvoNix.Core;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.ZSZ
{
    /// <summary>
    /// Holds the readings of one module for display. Header is a plain property and raises no
    /// change notification.
    /// </summary>
    public class ModuleStateStruct : ObservableModel
    {
        public string Header { get; set; }

        #region Właściwości

        /// <summary>
        /// Wartości pomiarowe napięć prostowników
        /// </summary>
        private double voltageOne;

        private double voltageTwo;

        /// <summary>
        /// Wartość pomiarowa stanu modułów
        /// </summary>
        double status;

        /// <summary>
        /// Wartość pomiarowa termometru
        /// </summary>
        double temperature;

        #endregion

        #region Gettery i setery

        /// <inheritdoc cref="voltageOne"/>
        public double VoltageOne
        {
            get => voltageOne;

            set => SetProperty(ref voltageOne, value);
        }

        /// <inheritdoc cref="voltageTwo"/>
        public double VoltageTwo
        {
            get => voltageTwo;

            set => SetProperty(ref voltageTwo, value);
        }

        /// <inheritdoc cref="status"/>
        public double Status
        {
            get => status;

            set => SetProperty(ref status, value);
        }

        /// <inheritdoc cref="temperature"/>
        public double Temperature
        {
            get => temperature;

            set => SetProperty(ref temperature, value);
        }

        #endregion
        // Pole licznika błędów modułu
        private uint errorCount;

        /// <summary>
        /// Pole właściwości licznika błędów.
        /// </summary>
        public uint ErrorCount
        {
            get => errorCount;

            set => SetProperty(ref errorCount, value);
        }

        /// <summary>
        /// The readings start at 0 until they are set from outside.
        /// </summary>
        public ModuleStateStruct(string header)
        {
            Header = header;
        }
        
    }
}
