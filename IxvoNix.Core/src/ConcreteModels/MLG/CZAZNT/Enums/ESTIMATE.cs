/*
 * Estimate kinds with implicit values 0 to 5, where EST_NULL is 0.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum ESTIMATE
    {
        EST_NULL,
        EST_H1,
        EST_RMS,
        EST_PEAK,
        EST_333,
        EST_H1T2
    }
}
