/*
 * Callback that receives an exception raised during device connection handling.
 */
using IxvoNix.Core;
using IxvoNix.Core.DataIO.Connection;
using System;

namespace IxvoNix.ViewModels.Delegates
{
    public delegate void DeviceConnectionErrorHandler(Exception ex);
}
