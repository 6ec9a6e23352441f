/*
 * An LED with a name, a header, a byte address and its owning configuration object.
 */
using System;
using IxvoNix.Core.DataIO;

namespace IxvoNix.Core.Interfaces
{
    public interface ILED
    {
        String Name { get; set; }

        String Header { get; set; }

        Byte Address { get; set; }

        ConfigurationObject Parent { get; set; }
    }
}
