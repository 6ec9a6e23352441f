/*
 * Connector criteria; SwitchAndCurrent, 3, equals Switch 1 | Current 2 bitwise.
 */
namespace IxvoNix.Core.ConcreteModels.Enums
{
    public enum ConnectorCriteriumValue
    {
        None = 0,
        Switch = 1,
        Current = 2,
        SwitchAndCurrent = 3
    }
}
