/*
 * Decodes big-endian 32-bit values and status bits from a batch of at least 16 arrays; shorter
 * batches are skipped silently.
 */
using System;
using System.Collections.Generic;
using Common.Library;
using IxvoNix.Core;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLG.WS_1UI;

namespace IxvoNix.ViewModels.Buffers.Strategies.Devices
{
	public class WS1UIBufferHandlerStrategy : IBufferDataHandlerStrategy
	{
		public void HandleData(List<byte[]> data, IxvoNix.ViewModels.Base.ModuleBaseViewModel client)
		{
			var vm = client as WS1UIViewModel;
			if (vm == null)
			{
				throw new ArgumentException("Invalid parent object for strategy!");
			}

			if (data == null || data.Count < 16)
			{
				return;
			}

			// Values parsing
			for (var i = 0; i < vm.Values.Length; i++)
			{
				// Each array holds four values, at offsets 1, 5, 9 and 13, so value 5 reads array
				// 1 at offset 5.
				vm.Values[i].Prop = Translator.ToUInt32(data[i / 4], 1 + 4 * i % 16, Endianness.BigEndian);
			}

			// States parsing
			for (var i = 0; i < vm.Statuses.Length; i++)
			{
				// Arrays 14 and 15 carry 128 statuses each in bytes 1 to 16, so status 130 reads
				// bit 2 of byte 1 in array 15.
				vm.Statuses[i].Prop = BitUtils.IsBitSet(data[14 + i / 128][1 + i / 8 % 16], i % 8);
			}
		}
	}
}
