/*
 * Adds an optional full state refresh for MPW view models before the MLG presence-list handling.
 */
using System;
using System.Collections.Generic;
using IxvoNix.ViewModels.Buffers.Strategies.Devices.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG.MPW;

namespace IxvoNix.ViewModels.Buffers.Strategies.Devices
{
	public class MPWBufferHandlerStrategy : MLGBufferHandlerStrategy<MPW_MLGViewModel>
	{
		public override void HandleData(List<byte[]> data, IxvoNix.ViewModels.Base.ModuleBaseViewModel client)
		{
			var mpwVM = client as MPW_MLGViewModel;
			if (mpwVM == null)
			{
				throw new ArgumentException("Invalid parent object for strategy!");
			}

			// Runs before the base class checks the batch length, so it happens even for batches
			// too short to parse.
			if (mpwVM.RefreshAllStates)
			{
				mpwVM.RefreshStates();
			}

			base.HandleData(data, client);
		}
	}
}
