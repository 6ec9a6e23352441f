/*
 * Keeps the identity and reported state of one internal module: the identity is set once, while
 * Status and both versions change through SetProperty.
 */
using IxvoNix.Core.Interfaces;
using System;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    /// <summary>
    /// Name and Address are fixed at construction. SoftwareVersion is held as a DateTime.
    /// </summary>
    public class InternalModuleInfo : ObservableModel
    {
        private ushort status;
        /// <summary>
        /// Until set, this holds default(DateTime), that is DateTime.MinValue.
        /// </summary>
        private DateTime softwareVersion;
        private ushort hardwareVersion;

        public string Name { get; }
        public int Address { get; }

        public ushort Status
        {
            get => status;
            set => SetProperty(ref status, value);
        }

        public DateTime SoftwareVersion
        {
            get => softwareVersion;
            set => SetProperty(ref softwareVersion, value);
        }

        public ushort HardwareVersion
        {
            get => hardwareVersion;
            set => SetProperty(ref hardwareVersion, value);
        }

        /// <summary>
        /// There are no checks, so name may be null and address any int, negative included.
        /// </summary>
        public InternalModuleInfo(string name, int address)
        {
            Name = name;
            Address = address;
        }
    }
}
