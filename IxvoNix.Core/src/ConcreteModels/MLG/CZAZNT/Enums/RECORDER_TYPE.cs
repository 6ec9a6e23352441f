/*
 * Recorder kinds: SAMPLES is 0 and TREND is 1, by declaration order.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum RECORDER_TYPE
    {
        [Description("Rejestrator próbek")]
        SAMPLES,
        [Description("Rejestrator trendu")]
        TREND
    }
}
