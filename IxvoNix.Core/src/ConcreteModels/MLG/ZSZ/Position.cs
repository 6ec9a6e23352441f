using System;

namespace IxvoNix.Core.ConcreteModels.MLG.ZSZ
{
    /// <summary>
    /// Position in case modules child.
    /// </summary>
    public class Position
    {
        /// <summary>
        /// Gets or sets the module.
        /// </summary>
        /// <value>
        /// The module.
        /// </value>
        public Type Module { get; set; }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        public byte Address { get; set; }

        /// <summary>
        /// Gets or sets the case number.
        /// </summary>
        /// <value>
        /// The case number.
        /// </value>
        public byte CaseNumber { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is double.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is double; otherwise, <c>false</c>.
        /// </value>
        public bool IsDouble { get; set; }
    }
}
