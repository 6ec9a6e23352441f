/*
 * Callback that receives the configuration object of a connected device.
 */
using IxvoNix.Core;
using IxvoNix.Core.DataIO.Connection;

namespace IxvoNix.ViewModels.Delegates
{
    public delegate void ConnectedWithDeviceHandler(ConfigurationObject confObj);
}
