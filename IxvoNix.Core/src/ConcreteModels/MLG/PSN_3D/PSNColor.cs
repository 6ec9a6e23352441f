/*
 * Colour choices stored as a single configuration byte; the four unnamed members take 0 to 3.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.PSN_3D
{
	public enum PSNColor
	{
		ORANGE,
		RED,
		WHITE,
		BLUE,
		[Description("Czerwono-Niebieski")]
		RedBlue = 4,
		[Description("Niebiesko-Zielony")]
		BlueGreen = 5
	}
}
