/*
 * Copies status values from the first buffer frame into an ASD2 view model, byte by byte, and
 * ignores any other client type. Null data calls DisableAll, and an empty list changes nothing.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Buffers.Strategies
{
    public class ASDBufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            if (!(client is ASD2ViewModel source))
            {
                return;
            }
            if (data == null)
            {
                source.DisableAll();
                return;
            }
            if (data?.Count <= 0)
            {
                return;
            }

            // BitConverter reads in machine byte order, so on little-endian hardware byte 2 is the
            // low byte and byte 1 the high one: [1]=0x01, [2]=0x02 gives 258.
            source.MaxEvents = BitConverter.ToUInt16(new byte[2] { data[0][2], data[0][1] }, 0);
            source.InternalError = data[0][3];
            // Bytes 4–8 fill section one and bytes 9–13 fill section two, so the frame needs at
            // least 14 bytes.
            source.SectionOne.MainVoltage = data[0][4];
            source.SectionOne.PosititveVoltage = data[0][5];
            source.SectionOne.NegativeVoltage = data[0][6];
            source.SectionOne.PositiveRessistorVoltage = data[0][7];
            source.SectionOne.NegativeRessistorVoltage = data[0][8];
            source.SectionTwo.MainVoltage = data[0][9];
            source.SectionTwo.PosititveVoltage = data[0][10];
            source.SectionTwo.NegativeVoltage = data[0][11];
            source.SectionTwo.PositiveRessistorVoltage = data[0][12];
            source.SectionTwo.NegativeRessistorVoltage = data[0][13];
        }
    }
}
