/*
 * Empty Coil subtype; its type alone maps to serialized id 5.
 */
using IxvoNix.Logic.Ladder.Base;

namespace IxvoNix.Logic.Ladder.Elements {
	public class PositiveTransitionSensingCoil : Coil {
	}
}
