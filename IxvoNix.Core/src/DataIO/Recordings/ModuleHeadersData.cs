using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.DataIO.Recordings
{
    /// <summary>
    /// The channel names of one module, used to name the channels of a recording made by it.
    /// ModuleType is the module's type ID, Address its address in the device.
    /// </summary>
    public class ModuleHeadersData
    {
        public int ModuleType { get; }
        public int Address { get; }
        public string[] Headers { get; }

        public ModuleHeadersData(int moduleType, int address, IEnumerable<string> headers)
        {
            ModuleType = moduleType;
            Address = address;
            Headers = headers?.ToArray() ?? new string[0];
        }
    }
}
