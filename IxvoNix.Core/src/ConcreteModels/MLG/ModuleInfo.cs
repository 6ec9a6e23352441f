using System;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    /// <summary>
    /// Information about the installed module (board) at the MLG.
    /// </summary>
    /// <seealso cref="IxvoNix.Core.ConcreteModels.MLG.MLGTabsModels" />
    public class ModuleInfo
    {
        /// <summary>
        /// Gets the identificator.
        /// </summary>
        public ushort Identificator { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string ShortName { get; }

        /// <summary>
        /// Gets the connector type.
        /// </summary>
        public string Connector { get; }

        /// <summary>
        /// Gets the full name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Gets the number of places on the board.
        /// </summary>
        public int Places { get; }

        /// <summary>
        /// ModuleInfo constructor.
        /// </summary>
        /// <param name="identificator">The 16-bit code identifying the module.</param>
        /// <param name="name">Long name.</param>
        /// <param name="shortName">Short name.</param>
        /// <param name="description">Human readable description.</param>
        /// <param name="takesTwoRows">If set to <c>true</c> module occupies two rows.</param>
        /// <param name="connector">Type of PCB connector.</param>
        public ModuleInfo(ushort identificator, string name, string shortName, string description, bool takesTwoRows, string connector = "")
        {
            Identificator = identificator;
            Name = name;
            ShortName = shortName;
            Description = description;
            // Places is derived from the flag: true gives 2 places and false gives 1, so Clone can
            // rebuild the flag as Places > 1.
            Places = takesTwoRows ? 2 : 1;
            Connector = connector;
        }

        /// <summary>
        /// Creates a copy of this instance of the <see cref="ModuleInfo"/> class.
        /// </summary>
        /// <returns>New object</returns>
        public ModuleInfo Clone()
        {
            // Every field is passed back through the constructor, so the copy shares no state with
            // the original; the string values are immutable and are shared as-is.
            return new ModuleInfo(Identificator, Name, ShortName, Description, Places > 1, Connector);
        }

        /// <summary>
        /// Returns an empty <see cref="ModuleInfo"/> object.
        /// </summary>
        public static ModuleInfo Empty { get; } = new ModuleInfo(0, "-", "-", "Brak modułu", false, "");
    }
}
