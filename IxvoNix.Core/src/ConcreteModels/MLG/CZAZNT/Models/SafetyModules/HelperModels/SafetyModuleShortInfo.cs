namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.HelperModels
{
    /// <summary>
    /// A short description of one safety module level held in a device slot: its name, level,
    /// one-based slot index and function identificator. Modules that refer to other modules store
    /// the slot index, so 0 means no module.
    /// </summary>
    public class SafetyModuleShortInfo
    {
        /// <summary>
        /// The entry at list position 0 that makes the device slots count from 1.
        /// </summary>
        public static SafetyModuleShortInfo Empty { get; } = new SafetyModuleShortInfo();

        public string Name { get; set; } = string.Empty;

        public int Level { get; set; }

        /// <summary>
        /// One-based number of the device slot the module occupies.
        /// </summary>
        public int Index { get; set; }

        public ushort Identificator { get; set; }

        /// <summary>
        /// Describes the module read from the zero-based device slot slotIndex.
        /// </summary>
        public static SafetyModuleShortInfo CreateFromModule(SafetyModuleBase module, int slotIndex)
        {
            return new SafetyModuleShortInfo
            {
                Name = module.Ident ?? module.Header ?? string.Empty,
                Level = module.Level,
                Index = slotIndex + 1,
                Identificator = module.FunctionIdentificator
            };
        }

        public override string ToString()
        {
            return Index > 0 ? $"{Index}. {Name} - st. {Level}" : string.Empty;
        }
    }
}
