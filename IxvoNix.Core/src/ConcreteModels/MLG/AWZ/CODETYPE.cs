/*
 * Code types numbered explicitly from 1 to 5. Because numbering starts at 1, default(CODETYPE),
 * which is 0, names no member.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.AWZ
{
    public enum CODETYPE
    {
        [Description("Binarny")]
        BINARY = 1,
        [Description("BCD")]
        BCD = 2,
        [Description("Grey'a")]
        Grey = 3,        
        [Description("Energopomiar")]
        ENERGOPOMIAR = 4,
        [Description("Niestandardowy")]
        CLIENT = 5        
    }
}
