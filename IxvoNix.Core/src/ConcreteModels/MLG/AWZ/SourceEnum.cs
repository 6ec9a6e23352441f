/*
 * Numbered 1 to 5, the same range as the AWZ CODETYPE.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.AWZ
{
    public enum SourceEnum
    {
        Binarny = 1,
        BCD = 2,
        Greya = 3,
        BCD_ENERGOPOMIAR = 4,
        Niestandardowy = 5,
    }
}
