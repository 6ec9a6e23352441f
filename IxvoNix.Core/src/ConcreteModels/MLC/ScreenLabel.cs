using Common.Library;
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLC
{
    /// <summary>
    /// A concrete model of the ScreenLabel
    /// </summary>    
    public class ScreenLabel : ObservableModel
    {
        /// <summary>
        /// The default maximum length used by the constructors that take no length.
        /// </summary>
        private const int DEFAULT_MAX_LENGTH = 8;

        /// <summary>
        /// Description of the label
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }
        private string description;

        /// <summary>
        /// Text of the label
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string Label
        {
            get { return label; }
            set { SetProperty(ref label, value); }
        }
        private string label;

        /// <summary>
        /// Maximum length of the label
        /// </summary>
        /// <value>
        /// The length of the maximum.
        /// </value>
        public int MaxLength
        {
            get { return maxLength; }
            set { SetProperty(ref maxLength, value); }
        }
        private int maxLength;

        /// <summary>
        /// Used only by the JSON deserializer; MaxLength stays 0 unless a value is supplied.
        /// </summary>
        [JsonConstructor]
        private ScreenLabel()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenLabel" /> class.
        /// </summary>
        /// <param name="description">The description.</param>
        public ScreenLabel(string description) : this(description, DEFAULT_MAX_LENGTH)
        {            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenLabel" /> class.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="maxLength">Maximum length of the.</param>
        public ScreenLabel(string description, int maxLength) : this(description, string.Empty, maxLength)
        {            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenLabel" /> class.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="label">The label.</param>
        public ScreenLabel(string description, string label) : this(description, label, DEFAULT_MAX_LENGTH)
        {            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenLabel" /> class.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="label">The label.</param>
        /// <param name="maxLength">Maximum length of the.</param>
        public ScreenLabel(string description, string label, int maxLength)
        {
            // All public constructors end here. The label defaults to an empty string and the
            // maximum length defaults to 8.
            this.Description = description;
            this.Label = label;
            this.MaxLength = maxLength;
        }
    }
}
