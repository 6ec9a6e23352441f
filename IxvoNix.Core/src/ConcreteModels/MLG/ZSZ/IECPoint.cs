namespace IxvoNix.Core.ConcreteModels.MLG.ZSZ
{
    /// <summary>
    /// Defaults of IEC Table.
    /// </summary>
    /// <seealso cref="ObservableModel" />
    public class IECPoint : ObservableModel
    {
        /// <summary>
        /// Enabled and Negated both start false. Id and Description do not raise change
        /// notifications.
        /// </summary>
        private bool enabled;

        private bool negated;

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IECPoint"/> is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }

            set
            {
                SetProperty(ref enabled, value, nameof(Enabled));
            }
        }

        public bool Negated
        {
            get
            {
                return negated;
            }

            set
            {
                SetProperty(ref negated, value, nameof(Negated));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IECPoint"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="description">The description.</param>
        public IECPoint(int id, string description)
        {
            Id = id;
            Description = description;
        }

        public override string ToString()
        {
            // The output shows only Id, Description and Enabled, for example "3: text = True";
            // Negated is not included.
            return string.Format("{0}: {1} = {2}", Id, Description, Enabled);
        }
    }
}
