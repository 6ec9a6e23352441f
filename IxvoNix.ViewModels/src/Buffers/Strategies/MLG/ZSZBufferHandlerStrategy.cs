/*
 * Decodes ZSZ frames into a ZSZViewModel. The two sections and the sum translate the whole list
 * themselves. A status block cut from frames 8 and 9 feeds nine fields, plus three additional
 * fields chosen by schematic number. Frames from 10 on give each module's voltages, status,
 * temperature and error count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLG;

namespace IxvoNix.ViewModels.Buffers.Strategies.MLG
{
    public class ZSZBufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        /// <summary>
        /// For each schematic number 0–13, gives the status register of the middle additional
        /// field; its two neighbours are the registers on either side.
        /// </summary>
        private readonly int[] _switchCouplerFieldAddress = new[]
        {
            2, 2, 3, 3,
            2, 2, 3, 3,
            4, 4, 3, 3,
            4, 4
        };
        private const int MIN_BUFFER_FRAMES = 14;

        /// <summary>
        /// For temperature, raw byte 0 gives −21.1625 and 255 gives about 104.34. Voltage scales
        /// 0–256 onto 0–3, so 128 gives 1.5.
        /// </summary>
        private Func<byte, double> calculateTemperature = input => input * 503.975 / 1024.0 - 21.1625;
        private Func<byte, double> calculateVoltage = input => input / 256.0 * 3.0;

        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            var viewModel = client as ZSZViewModel;

            if (viewModel == null)
                throw new ArgumentException("Invalid parent object for strategy!");

            if (data?.Count < MIN_BUFFER_FRAMES)
                return;

            viewModel.SectionOne.TranslateBuffers(data);
            viewModel.Sum.TranslateBuffers(data);
            viewModel.SectionTwo.TranslateBuffers(data);
            // Bytes 13–16 of frame 8 and bytes 1–16 of frame 9 form one array of up to ten
            // big-endian registers, and fields 0–8 take registers 0–8.
            var statuses = data[8].Skip(13).Take(4)
                .Concat(data[9].Skip(1).Take(16))
                .ToArray();

            for (int i = 0; i < 9; i++)
                viewModel.Fields[i].TranslateBuffers(Translator.ToUInt16(statuses, sizeof(ushort) * i, Endianness.BigEndian));

            var confObj = viewModel.ConfObj as ZSZ_MLG;
            // SchematicNumber must index this 14-entry table. Schematic 4 gives 2, so
            // AdditionalFields 1, 0 and 2 read registers 1, 2 and 3.
            var sCMAddress = _switchCouplerFieldAddress[(int)confObj.SchematicNumber];

            viewModel.AdditionalFields[1].TranslateBuffers(Translator.ToUInt16(statuses, sizeof(ushort) * (sCMAddress - 1), Endianness.BigEndian));
            viewModel.AdditionalFields[0].TranslateBuffers(Translator.ToUInt16(statuses, sizeof(ushort) * sCMAddress, Endianness.BigEndian));
            viewModel.AdditionalFields[2].TranslateBuffers(Translator.ToUInt16(statuses, sizeof(ushort) * (sCMAddress + 1), Endianness.BigEndian));


            for (int i = 0; i < viewModel.ModuleStates.Count; i++)
            {
                // Four modules share a frame, using four bytes each from byte 1. Module 5 uses
                // bytes 5–8 of frame 11, and its error count is the little-endian 32-bit value at
                // the same offset of frame 13.
                int statusesIndex = 10 + i / 4;
                int offset = (4 * i) % 16 + 1;

                viewModel.ModuleStates[i].VoltageOne = calculateVoltage(data[statusesIndex][offset]);
                viewModel.ModuleStates[i].VoltageTwo = calculateVoltage(data[statusesIndex][offset + 1]);
                viewModel.ModuleStates[i].Status = data[statusesIndex][offset + 2];
                viewModel.ModuleStates[i].Temperature = calculateTemperature(data[statusesIndex][offset + 3]);
                viewModel.ModuleStates[i].ErrorCount = Translator.ToUInt32(data[statusesIndex + 2], offset, Endianness.LittleEndian);
            }
        }
    }
}
