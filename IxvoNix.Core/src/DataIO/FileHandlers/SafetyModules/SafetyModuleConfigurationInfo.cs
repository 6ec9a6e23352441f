/*
 * Pairs a numeric identifier with a list of byte-array basis blocks.
 */
using System.Collections.Generic;

namespace IxvoNix.Core.DataIO.FileHandlers.SafetyModules
{
    public class SafetyModuleConfigurationInfo
    {
        public ushort Identificator { get; set; }
        public List<byte[]> Basis { get; set; }
    }
}
