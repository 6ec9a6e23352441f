/*
 * Exposes the connection state and the controller used for PLC file transfers.
 */
namespace IxvoNix.Core.Interfaces
{
    public interface IManagesPlc
    {
        bool IsConnected { get; }
        IPlcController PlcController { get; }
    }
}
