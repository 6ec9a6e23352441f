using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLG;

namespace IxvoNix.ViewModels.Buffers.Strategies.MLG
{
    /// <summary>
    /// Класс, представляющий стратегию обработки данных буфера для модуля СЦ16
    /// </summary>
    public class SC16BufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        /// <summary>
        /// Byte 13 of the second frame holds the track state bits.
        /// </summary>
        private readonly int offset = 13;

        /// <summary>
        /// Обработать данные для модуля СЦ16
        /// </summary>
        /// <param name="data">Полученные данные</param>
        /// <param name="client">Базовый объект модуля (родительский)</param>
        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            SC16ViewModel vm = client as SC16ViewModel;
            if (vm == null)
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }

            if (data?.Count < 2)
            {
                return;
            }

            // BitArray indexes from the least significant bit, so track 0 is bit 2 and track 1 is
            // bit 1.
            BitArray combined = new BitArray(new byte[] { data[1][offset] });

            vm.Tracks[0].BufferActive = combined[2];
            vm.Tracks[1].BufferActive = combined[1];
        }
    }
}
