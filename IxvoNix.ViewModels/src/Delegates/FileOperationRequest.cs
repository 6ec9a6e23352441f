/*
 * Event arguments carrying a requested file operation, with an optional target module view model
 * and file path, both null when the constructor omits them.
 */
using IxvoNix.ViewModels.Base;
using System;

namespace IxvoNix.ViewModels.Delegates
{
    public class FileOperationRequest : EventArgs
    {
        public FILE_OPERATION Operation { get; }
        public ModuleBaseViewModel Target { get; }
        public string FilePath { get; }

        public FileOperationRequest(FILE_OPERATION operation, ModuleBaseViewModel target = null, string filepath = null) : base()
        {
            Operation = operation;
            Target = target;
            FilePath = filepath;
        }
    }
}
