/*
 * Colour method, valued 1 and 2 with no member for zero.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.AWZ
{
    public enum ColorMethod
    {
        Jednolity = 1,
        Dowolny = 2
    }
}
