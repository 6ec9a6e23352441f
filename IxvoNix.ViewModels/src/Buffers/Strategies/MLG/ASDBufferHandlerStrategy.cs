/*
 * Copies an ASD2 module's status pages into its view model. Page 0 holds the event limit, an error
 * byte and five voltage bytes for each of two sections. Page 1 is the presence list, and pages 2
 * onward carry virtual bits and 16-bit measurements. A wrong view model or configuration type
 * throws instead of being ignored. Each measurement is also divided by a power of two chosen by
 * the configured IEC divider index.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.ASD2;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Buffers.Strategies.Devices.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using System;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers.Strategies.MLG
{
    public class ASDBufferHandlerStrategy : MLGBufferHandlerStrategy<ASD2ViewModel>
    {
        public override void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            if (!(client is ASD2ViewModel viewModel))
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }

            if (!(viewModel.ConfObj is ASD2_MLG configuration))
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }


            if (data?.Count < 2)
            {
                return;
            }

            HandlePresenceListData(data[1], viewModel);

            // Bytes 2 and 1 are passed in swapped order, so on a little-endian host byte 1 is the
            // high byte; bytes 0x01 and 0x2C give 300.
            viewModel.MaxEvents = BitConverter.ToUInt16(new byte[] { data[0][2], data[0][1] }, 0);
            viewModel.InternalError = data[0][3];

            viewModel.SectionOne.MainVoltage = data[0][4];
            viewModel.SectionOne.PosititveVoltage = data[0][5];
            viewModel.SectionOne.NegativeVoltage = data[0][6];
            viewModel.SectionOne.PositiveRessistorVoltage = data[0][7];
            viewModel.SectionOne.NegativeRessistorVoltage = data[0][8];

            viewModel.SectionTwo.MainVoltage = data[0][9];
            viewModel.SectionTwo.PosititveVoltage = data[0][10];
            viewModel.SectionTwo.NegativeVoltage = data[0][11];
            viewModel.SectionTwo.PositiveRessistorVoltage = data[0][12];
            viewModel.SectionTwo.NegativeRessistorVoltage = data[0][13];

            MLGPresenceListBufferHandler.HandleData(data[1], client);
           


            // Bit i of the 16-bit word at byte 1 of page 2 becomes the value 1 or 0 for static
            // tuple i.
            var virtualBits = data[2].ToUInt16(1);
            for (int i = 0; i < viewModel.StaticConversionTupleViewModels.Length; i++)
            {
                viewModel.StaticConversionTupleViewModels[i].Value = (short)(virtualBits.IsBitSet(i) ? 1 : 0);
            }

            // The divider is 2 to the power of 2 plus the index: index 0 gives 4 and index 2 gives
            // 16, and the integer division truncates toward zero.
            var IECDivider = (short)Math.Pow(2, (2 + configuration.IECVoltageDividerIndex));
            for (int i = 0; i < viewModel.MeasurementConversionTupleViewModels.Length; i++)
            {
                // Nine values fit on each page starting at byte 3. Measurement i lies on page 2 +
                // i / 9 at byte (3 + 2i) mod 20, so i = 9 lands on page 3 at byte 1.
                var tmp = data[2 + (i / 9)].ToInt16((1 + 2 + i * 2) % (10*2));
                viewModel.MeasurementConversionTupleViewModels[i].Value = tmp;
                viewModel.MeasurementConversionTupleViewModels[i].IECDividedValue = (short)(tmp / IECDivider);
            }
        }
    }
}
