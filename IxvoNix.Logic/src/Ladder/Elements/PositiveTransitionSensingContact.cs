/*
 * Empty Contact subtype; its type alone maps to serialized id 6.
 */
using IxvoNix.Logic.Ladder.Base;

namespace IxvoNix.Logic.Ladder.Elements {
	public class PositiveTransitionSensingContact : Contact {
	}
}
