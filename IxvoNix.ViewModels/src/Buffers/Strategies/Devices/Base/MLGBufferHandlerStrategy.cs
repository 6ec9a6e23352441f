/*
 * Reads the second buffer array as a presence list and sets each flagged child configuration
 * object to ERROR.
 */
using System;
using System.Collections.Generic;
using Common.Library;
using IxvoNix.Core;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLG;

namespace IxvoNix.ViewModels.Buffers.Strategies.Devices.Base
{
	public class MLGBufferHandlerStrategy<T> : IBufferDataHandlerStrategy
	where T : MLGViewModel
	{
		public virtual void HandleData(List<byte[]> data, ModuleBaseViewModel client)
		{
			var mlgVm = client as T;
			if (mlgVm == null)
			{
				throw new ArgumentException("Invalid parent object for strategy!");
			}

			// A null batch, or one with fewer than two arrays, is ignored without counting a
			// fault.
			if (!(data?.Count >= 2))
			{
				return;
			}

			HandlePresenceListData(data[1] , client);
		}

		protected void HandlePresenceListData(byte[] connectionsList, ModuleBaseViewModel client)
		{
			// parse presence list
			for (var i = 0; i < client.ConfObj.Children.Count; i++)
			{
				var deviceChild = client.ConfObj.Children[i];
				// Byte 0 is skipped: child i reads bit i % 8 of byte 1 + i / 8, so child 10 uses
				// bit 2 of byte 2.
				var isChildAttached = BitUtils.IsBitSet(connectionsList[1 + i / 8], i % 8);

				// A set bit marks the child as faulty. The error is logged only on entering ERROR,
				// and a clear bit never restores the state.
				if (isChildAttached)
				{
					if (deviceChild.State != DEVICE_STATE.ERROR)
					{
						Reporter.LogError($"Presence list errors from device, module {i} set as faulty, in program {deviceChild.Name}");
					}

					deviceChild.ChangeState(DEVICE_STATE.ERROR);
				}
			}
		}
	}
}
