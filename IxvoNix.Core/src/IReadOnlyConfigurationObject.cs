/*
 * Read-only view of a configuration object's identity, type and sizes. Clone hands back a full
 * ConfigurationObject rather than this read-only view.
 */
using System;

namespace IxvoNix.Core
{
    public interface IReadOnlyConfigurationObject
    {
        string Description { get; }

        int HardwareType { get; }

        string Header { get; }

        int ID { get; }

        bool IsModbusDevice { get; }

        int LabelCount { get; }

        string Name { get; }

        int NumConfigurationHalfPages { get; }

        Type Type { get; }

        string TypeIdent { get; }

        ConfigurationObject Clone();
    }
}
