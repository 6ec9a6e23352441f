using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.PSN_3D
{
    /// <summary>
    /// Zero-based; values 4 and 5 are two-colour combinations.
    /// </summary>
    public enum PSNColor : int
    {
        [Description("Czerwony")]
        Red = 0,
        [Description("Zielony")]
        Green = 1,
        [Description("Niebieski")]
        Blue = 2,
        [Description("Żółty")]
        Yellow = 3,
        [Description("Czerwono-Niebieski")]
        RedBlue = 4,
        [Description("Niebiesko-Zielony")]
        BlueGreen = 5
    }
}
