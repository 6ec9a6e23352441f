using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.PSN_3D
{
    /// <summary>
    /// Zero is the IxvoNix protocol.
    /// </summary>
    public enum PSNProtocol : int
    {
        [Description("IxvoNix")]
        IxvoNix = 0,
        [Description("IEC 870-5-103")]
        IEC_870_5_103 = 1
    }
}
