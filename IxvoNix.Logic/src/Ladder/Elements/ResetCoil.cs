/*
 * Empty Coil subtype; its type alone maps to serialized id 9.
 */
using IxvoNix.Logic.Ladder.Base;

namespace IxvoNix.Logic.Ladder.Elements {
	public class ResetCoil : Coil {
	}
}
