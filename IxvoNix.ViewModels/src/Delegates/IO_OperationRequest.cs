/*
 * Event arguments carrying a requested IO operation and an optional target module view model,
 * which stays null when the constructor omits it.
 */
using IxvoNix.ViewModels.Base;
using System;

namespace IxvoNix.ViewModels.Delegates
{
    public class IO_OperationRequest : EventArgs
    {
        public IO_OPERATION Operation { get; }
        public ModuleBaseViewModel Target { get; }

        public IO_OperationRequest(IO_OPERATION operation, ModuleBaseViewModel target = null) : base()
        {
            Operation = operation;
            Target = target;
        }
    }
}
