using Common.Library;
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLC
{
    /// <summary>
    /// A group of LEDs
    /// </summary>    
    public class LEDGroup : ObservableModel
    {
        private SafeObservableCollection<LED> leds;
        
        /// <summary>
        /// Collection of LEDs
        /// </summary>
        /// <value>
        /// The leds.
        /// </value>
        public SafeObservableCollection<LED> LEDs
        {
            get { return leds; }
            set { SetProperty(ref leds, value); }
        }

        private string label;

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string Label
        {
            get { return label; }
            set { SetProperty(ref label, value); }
        }

        private string header;

        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        /// <value>
        /// The header.
        /// </value>
        public string Header
        {
            get { return header; }
            set { SetProperty(ref header, value); }
        }

        /// <summary>
        /// The named constructor creates an empty LED collection.
        /// </summary>
        public LEDGroup(string _header)
        {
            this.Header = _header;
            this.LEDs = new SafeObservableCollection<LED>();
        }

        /// <summary>
        /// Leaves LEDs and Header unset until the deserializer assigns them.
        /// </summary>
        [JsonConstructor]
        public LEDGroup()
        {
        }
    }
}
