/*
 * Single-method contract for objects that handle an exception passed to them.
 */
using System;

namespace IxvoNix.ViewModels.Command.Interfaces
{
    public interface IErrorHandler
    {
        void HandleError(Exception ex);
    }
}
