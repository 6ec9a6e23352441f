/*
 * Decodes ten flag bits from the first buffer array into a PSN3D view model and throws when the
 * client has the wrong type or there is no data.
 */
using System;
using System.Collections.Generic;
using Common.Library;
using IxvoNix.Core;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLG;

namespace IxvoNix.ViewModels.Buffers.Strategies.Devices
{
	public class PSN3DBufferHandlerStrategy : IBufferDataHandlerStrategy
	{
		public void HandleData(List<byte[]> data, IxvoNix.ViewModels.Base.ModuleBaseViewModel client)
		{
			var vm = client as PSN3DViewModel;
			if (!(client is PSN3DViewModel))
			{
				throw new ArgumentException("Invalid client type.");
			}

			if (data == null || data.Count == 0)
			{
				throw new ArgumentException("Not enough data.");
			}
			// data[0] needs at least 16 bytes and Flags needs at least ten entries. Flags 0 to 3
			// take bits 5, 6 and 7 of byte 14 and bit 0 of byte 15; flags 4 and 5 come from byte
			// 7, and flags 6 to 9 from byte 8.
			vm.Flags[0].Prop = (BitUtils.IsBitSet(data[0][14], 5));
			vm.Flags[1].Prop = (BitUtils.IsBitSet(data[0][14], 6));
			vm.Flags[2].Prop = (BitUtils.IsBitSet(data[0][14], 7));
			vm.Flags[3].Prop = (BitUtils.IsBitSet(data[0][15], 0));

			vm.Flags[4].Prop = (BitUtils.IsBitSet(data[0][7], 2));
			vm.Flags[5].Prop = (BitUtils.IsBitSet(data[0][7], 3));

			vm.Flags[6].Prop = (BitUtils.IsBitSet(data[0][8], 4));
			vm.Flags[7].Prop = (BitUtils.IsBitSet(data[0][8], 5));
			vm.Flags[8].Prop = (BitUtils.IsBitSet(data[0][8], 6));
			vm.Flags[9].Prop = (BitUtils.IsBitSet(data[0][8], 7));
		}
	}
}
