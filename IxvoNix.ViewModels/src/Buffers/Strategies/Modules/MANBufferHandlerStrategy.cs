/*
 * Checks only that the client is a MAN view model and throws otherwise; the buffer pages are not
 * read.
 */
using Common.Library;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MAN;
using System;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers.Strategies.Modules
{
    public class MANBufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            if (!(client is MANViewModel))
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }
        }
    }
}
