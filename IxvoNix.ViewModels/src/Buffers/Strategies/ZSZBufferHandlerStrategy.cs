using System.Collections.Generic;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Base;
using System;
using IxvoNix.ViewModels.Concrete.Modules.MLG.ZSZ;
using System.Linq;

namespace IxvoNix.ViewModels.Buffers.Strategies
{
    /// <summary>
    /// Spreads ZSZ buffer frames over the view model. Sections and the sum translate the whole
    /// list, and the fields read 16-bit values from frames 8 and 9.
    /// </summary>
    public class ZSZBufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            if (!(client is ZSZViewModel source))
            {
                return;
            }
            // A non-null list with fewer than ten frames is ignored, since frame 9 is indexed
            // below.
            if (data?.Count < 10)
            {
                return;
            }
            source.SectionOne.Translate(data);
            source.Sum.Translate(data);
            source.SectionTwo.Translate(data);

            for (var i = 0; i < 8; i++)
            {
                // Field i takes bytes 2i+1 and 2i+2 of frame 8, low byte first on little-endian
                // hardware, so fields 0–7 cover bytes 1–16.
                source.Fields[i].Translate(BitConverter.ToUInt16(new[] { data[8][2 * i + 1], data[8][2 * i + 2] }, 0));
            }
            source.Fields[8].Translate(BitConverter.ToUInt16(new[] { data[9][1], data[9][2] }, 0));
            for (var i = 0; i < source.AdditionalFields.Count; i++)
            {
                // Additional field i uses frame 9 bytes 2i+3 and 2i+4, right after field 8's bytes
                // 1–2.
                source.AdditionalFields[i].Translate(BitConverter.ToUInt16(new[] { data[9][2 * i + 3], data[9][2 * i + 4] }, 0));
            }
        }
    }
}
