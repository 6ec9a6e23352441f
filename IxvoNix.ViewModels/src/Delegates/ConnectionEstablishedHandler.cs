/*
 * Async callback given a new device connection that returns a bool result.
 */
using IxvoNix.Core;
using IxvoNix.Core.DataIO.Connection;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Delegates
{
    public delegate Task<bool> ConnectionEstablishedHandler(DeviceConnection e);
}
