/*
 * Fills each track of an MAI_B module with a signed current value from page 0 and an unsigned
 * point count from page 1, then takes the tap number from byte 21 of page 0.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MAI_B;
using System;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers.Strategies
{
    public class MAI_B_BufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            var vm = client as MAI_B_ViewModel;

            if (vm == null)
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }

            if (data?.Count < 2)
            {
                return;
            }

            for (int i = 0; i < vm.Tracks.Count; i++)
            {
                // The byte pair is swapped before BitConverter, so on a little-endian host byte
                // i*2+1 is the high byte: for track 0, bytes 1 and 2 holding 0x01 and 0x02 give
                // 258; only a value above zero marks the track active.
                vm.Tracks[i].CurrentValue = BitConverter.ToInt16(new byte[] { data[0][i * 2 + 2], data[0][i * 2 + 1] }, 0);
                vm.Tracks[i].Points = BitConverter.ToUInt16(new byte[] { data[1][i * 2 + 2], data[1][i * 2 + 1] }, 0);
                vm.Tracks[i].BufferActive = vm.Tracks[i].CurrentValue > 0;
            }

            vm.CurrentTapNumber = data[0][21];
        }
    }
}
