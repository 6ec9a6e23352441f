/*
 * Forwards buffer data from a managing view model to its Strategy. If the parent isn't a
 * ModuleBaseViewModel, _VM is null and Handle does nothing; otherwise Strategy must be set before
 * Handle is called.
 */
using System.Collections.Generic;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Buffers.Controllers
{
	public class BuffersController
	{
		private ModuleBaseViewModel _VM;

		public IBufferDataHandlerStrategy Strategy { get; set; }

		public BuffersController(IManagesBuffers parent)
		{
			_VM = parent as ModuleBaseViewModel;
		}

		public void Handle(List<byte[]> data)
		{
			var parent = _VM;

			if (parent == null)
			{
				return;
			}

			Strategy.HandleData(data, parent);
		}
	}
}
