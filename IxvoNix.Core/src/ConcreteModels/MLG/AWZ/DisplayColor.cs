/*
 * Display colours numbered 1 to 7; the value 0 names no member.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.AWZ
{
    public enum DisplayColor
    {
        Czerwony = 1,
        Zielony = 2,
        Żółty = 3,
        Niebieski = 4,
        Fioletowy = 5,
        Błękitny = 6,
        Biały = 7
    }
}
