/*
 * Holds deserialized project content: the element grid as passed in, and the variables copied into
 * an array at construction.
 */
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Ladder.Base;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Logic.Ladder.Configuration {
	public class ConstructionData {
		public Variable[] Variables { get; }
		public LadderElement[,] Diagram { get; }

		public ConstructionData(LadderElement[,] diagram, IEnumerable<Variable> variables) {
			Diagram = diagram;
			Variables = variables.ToArray();
		}
	}
}
