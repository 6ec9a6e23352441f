using System.ComponentModel;

namespace IxvoNix.ViewModels.Events.Enums
{
    /// <summary>
    /// The register of a CZAZNT device an event was written to: ARK system events (named by the
    /// device itself), ARZ general events, ARP excitations with measured values.
    /// </summary>
    public enum ModbusEventSource
    {
        [Description("Brak")]
        NONE = 0,
        [Description("Zdarzenia systemowe")]
        ARK = 1,
        [Description("Zdarzenia")]
        ARZ = 2,
        [Description("Pobudzenia")]
        ARP = 3
    }

    /// <summary>
    /// The group of a CZAZNT event within its register: breaker trips among the general events,
    /// current or voltage excitations among the ARP ones.
    /// </summary>
    public enum ModbusEventGroup
    {
        [Description("Brak")]
        NONE = 0,
        [Description("Wyłączenia")]
        ARZ_GROUP_WYL = 1,
        [Description("Pobudzenia prądowe")]
        ARP_GROUP_CURRENT = 2,
        [Description("Pobudzenia napięciowe")]
        ARP_GROUP_VOLTAGE = 3
    }
}
