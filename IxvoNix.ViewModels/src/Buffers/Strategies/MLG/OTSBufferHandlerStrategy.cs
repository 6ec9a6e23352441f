/*
 * Decodes OTS frames into an OTSViewModel. Byte 1 of frame 0 gives the GSM and GPS status and byte
 * 2 the signal level. Bytes 1–8 of frame 1 give six input and two output track states, where any
 * nonzero byte counts as active.
 */
using System;
using System.Collections.Generic;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLG.OTS;

namespace IxvoNix.ViewModels.Buffers.Strategies.MLG
{
    /// <summary>
    /// Класс, представляющий стратегию обработки данных буфера модуля ОТС
    /// </summary>
    public class OTSBufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        /// <summary>
        /// Обработать данные для модуля ОТС
        /// </summary>
        /// <param name="data">Полученные данные</param>
        /// <param name="client">Базовый объект модуля (родительский)</param>
        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            // Any client that is not an OTSViewModel throws ArgumentException instead of being
            // skipped.
            OTSViewModel vm = client as OTSViewModel;
            if (vm == null)
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }

            if (data?.Count < 1)
            {
                return;
            }

            // GSM status is bits 0–1 of byte 1 and GPS status is bits 2–3. Byte 14 (0b1110) gives
            // GSM 2 and GPS 3.
            vm.GSMStatus = (OTSViewModel.GSM_STATUS)((int)data[0][1] & 3);

            vm.GPSStatus = (OTSViewModel.GPS_STATUS)(((int)data[0][1] & 12) >> 2);

            // A raw level of 99 marks a signal error. SignalStrength becomes 0 and
            // SignalStrengthPercent keeps its previous value.
            vm.SignalError = data[0][2] == 99;
            if (vm.SignalError)
            {
                vm.SignalStrength = 0;
            }
            else
            {
                // Raw level 20 gives round(40.008 − 114.0057) = −74. The percent is 20 × 100 /
                // 31.0, rounded to two places as 64.52, so raw 31 gives 100.
                vm.SignalStrength = (int)Math.Round(2.0004 * data[0][2] - 114.0057, 0);
                vm.SignalStrengthPercent = Math.Round(((int)data[0][2]*100/31.0),2);
            }

            //Входные треки
            vm.InputTracks[0].BufferActive = data[1][1] > 0;
            vm.InputTracks[1].BufferActive = data[1][2] > 0;
            vm.InputTracks[2].BufferActive = data[1][3] > 0;
            vm.InputTracks[3].BufferActive = data[1][4] > 0;
            vm.InputTracks[4].BufferActive = data[1][5] > 0;
            vm.InputTracks[5].BufferActive = data[1][6] > 0;

            //Выходные треки
            vm.OutputTracks[0].BufferActive = data[1][7] > 0;
            vm.OutputTracks[1].BufferActive = data[1][8] > 0;
        }
    }
}
