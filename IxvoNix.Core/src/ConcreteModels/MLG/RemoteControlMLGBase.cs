namespace IxvoNix.Core.ConcreteModels.MLG
{
    /// <summary>
    /// Base of the MLG devices whose ports also carry a communication function (ASD-2): the
    /// function sits in the top three bits of byte 14 of each port page, and the header label
    /// text starts at byte 1 of its pages.
    /// </summary>
    public abstract class RemoteControlMLGBase : MLGBase
    {
        /// <summary>Index of the first text byte in a label page; byte 0 is not text.</summary>
        public const int CHARSET_INDEX = 1;

        /// <summary>First bit of the communication function in byte 14 of a port page (bits 5 to 7).</summary>
        protected const int CommPortsStartBit = 5;

        protected RemoteControlMLGBase() { }

        protected RemoteControlMLGBase(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent) { }
    }
}
