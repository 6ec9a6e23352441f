/*
 * Connector subtype; CreateDefault returns a new instance set to Line_1_3.
 */
using IxvoNix.Logic.Enums;

namespace IxvoNix.Logic.Ladder.Elements {
	public class Rail : Connector {
		public static Rail CreateDefault() {
			return new Rail { Type = ConnectorType.Line_1_3 };
		}
	}
}
