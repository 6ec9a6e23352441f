/*
 * Decodes ARNT buffer frames into an ARNTViewModel. Frame 0 supplies the hook number and four
 * big-endian 16-bit readings, and frame 1 goes to the inherited HandlePresenceListData.
 */
using System;
using System.Collections.Generic;
using Common.Library;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Buffers.Strategies.Devices.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;

namespace IxvoNix.ViewModels.Buffers.Strategies.Devices
{
    /// <summary>
    /// Класс, представляющий стратегию обработки данных буфера для модуля ARNT
    /// </summary>
    public class ARNTBufferHandlerStrategy : MLGBufferHandlerStrategy<ARNTViewModel>
    {
        /// <summary>
        /// Обработать данные для модуля ARNT
        /// </summary>
        /// <param name="data">Полученные данные</param>
        /// <param name="client">Базовый объект модуля (родительский)</param>
        public override void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            // Any client that is not an ARNTViewModel throws ArgumentException instead of being
            // skipped.
            ARNTViewModel vm = client as ARNTViewModel;
            if (vm == null)
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }

            // With fewer than two frames nothing is written, so the view model keeps its previous
            // values.
            if (data?.Count < 2)
            {
                return;
            }

            vm.HookNumber = data[0][5];

            // Each reading takes two bytes, high byte first: bytes 0x01 and 0x2C at offsets 6 and
            // 7 give VoltageSn1 = 300.
            vm.VoltageSn1 = Translator.ToUInt16(data[0], 6, Endianness.BigEndian);
            vm.VoltageSn2 = Translator.ToUInt16(data[0], 8, Endianness.BigEndian);
            vm.CurrentSn1 = Translator.ToUInt16(data[0], 10, Endianness.BigEndian);
            vm.CurrentSn2 = Translator.ToUInt16(data[0], 12, Endianness.BigEndian);

            HandlePresenceListData(data[1], client);
        }

        
    }
}
