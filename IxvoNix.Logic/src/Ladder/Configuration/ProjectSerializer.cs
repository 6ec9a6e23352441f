/*
 * Converts between the editor's element grid with its variables and the serializable
 * LadderProject. Saving walks the grid, skips the rail columns and the shared Empty cells, and
 * records each element by a numeric type id; loading reverses this with the same id table,
 * creating elements through Activator. Variable values are saved as text and parsed back on load,
 * and every loaded variable becomes global.
 */
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Instructions.Parsers;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Elements;
using System;
using System.Collections.Generic;
using System.Linq;
using Filler = IxvoNix.Logic.Ladder.Elements.Filler;
using Type = System.Type;

namespace IxvoNix.Logic.Ladder.Configuration {
	public class ProjectSerializer {

		/// <summary>
		/// These ids are stored in project files, so changing one breaks loading older projects.
		/// Lookup uses the exact runtime type, so a subclass missing here, such as Rail, throws
		/// KeyNotFoundException on save.
		/// </summary>
		private static readonly Dictionary<Type, int> _elemntsIds = new Dictionary<Type, int> {
			[typeof(NormallyOpenContact)] = 1,
			[typeof(NormallyClosedContact)] = 2,
			[typeof(Coil)] = 3,
			[typeof(NegatedCoil)] = 4,
			[typeof(PositiveTransitionSensingCoil)] = 5,
			[typeof(PositiveTransitionSensingContact)] = 6,
			[typeof(NegativeTransitionSensingCoil)] = 7,
			[typeof(NegativeTransitionSensingContact)] = 8,
			[typeof(ResetCoil)] = 9,
			[typeof(SetCoil)] = 10,
			[typeof(Filler)] = 11,
			[typeof(Connector)] = 12,
			[typeof(Counter)] = 13
		};
		private static readonly ParametersParser _parser = new ParametersParser();

		public static LadderProject Serialize(LadderElement[,] diagram, IEnumerable<Variable> variables) {
			return new LadderProject(CreateElementsInfoFromDiagram(diagram), CreateVariablesInfoFromVariables(variables));
		}

		public static ConstructionData Deserialize(LadderProject project) {
			// Arrays that are absent on deserialization are treated as empty lists.
			return new ConstructionData(
				diagram: CreateDiagramFromElementsInfo(project.Elements ?? Enumerable.Empty<LadderProjectElement>()),
				variables: CreateVariablesFromVariablesInfo(project.Variables ?? Enumerable.Empty<LadderProjectVariable>()));
		}

		private static IEnumerable<LadderProjectElement> CreateElementsInfoFromDiagram(LadderElement[,] diagram) {
			// Every row is saved; the rail columns, 0 and the last, are skipped. For a 35x25 grid,
			// rows 0 to 34 and columns 1 to 23 are written.
			for (int row = 0; row <= diagram.GetUpperBound(0); row++) {
				for (int column = 1; column < diagram.GetUpperBound(1); column++) {
					// Only the shared Empty instance is skipped, by reference; any other element
					// whose texts match Empty's is still saved.
					LadderElement element = diagram[row, column] ?? throw new ArgumentNullException(nameof(element), $"Element in diagram was null.");
					if (element == LadderElement.Empty)
						continue;
					yield return new LadderProjectElement {
						Name = element.Header,
						Signal = element.Signal,
						TypeId = _elemntsIds[element.GetType()],
						State = GetElementState(element),
						Column = column,
						Row = row
					};
				}
			}
		}

		private static int GetElementState(LadderElement element) {
			// Only connectors carry a state, their ConnectorType as an int; every other element
			// stores 0.
			if (element is Connector connector)
				return (int)connector.Type;
			return 0;
		}

		private static IEnumerable<LadderProjectVariable> CreateVariablesInfoFromVariables(IEnumerable<Variable> variables) {
			foreach (var variable in variables) {
				yield return new LadderProjectVariable {
					Name = variable.Name,
					Type = variable.Type,
					Value = variable.Value.Value,
					ValueType = variable.ValueType
				};
			}
		}

		private static IEnumerable<Variable> CreateVariablesFromVariablesInfo(IEnumerable<LadderProjectVariable> variables) {
			foreach (var variableInfo in variables) {
				// Parse must yield at least one value, otherwise First throws; the saved ValueType
				// is restored unchanged.
				yield return new Variable {
					Name = variableInfo.Name,
					Type = variableInfo.Type,
					Value = _parser.Parse(variableInfo.Value).First(),
					ValueType = variableInfo.ValueType,
					VariableType = VariableType.Global
				};
			}
		}

		private static LadderElement[,] CreateDiagramFromElementsInfo(IEnumerable<LadderProjectElement> elements) {
			// The grid is always 35 by 25; cells with no saved element, including both rail
			// columns, stay null, and a Row or Column outside that range throws
			// IndexOutOfRangeException.
			var diagram = new LadderElement[35, 25];
			foreach (var elementInfo in elements) {
				var element = CreateLadderElementOfType(elementInfo.TypeId);
				element.Header = elementInfo.Name;
				element.Signal = elementInfo.Signal;
				// Restores the connector type saved by GetElementState.
				if (elementInfo.TypeId == _elemntsIds[typeof(Connector)]) {
					(element as Connector).Type = (Enums.ConnectorType) elementInfo.State;
				}
				diagram[elementInfo.Row, elementInfo.Column] = element;
			}
			return diagram;
		}

		/// <summary>
		/// Each element type needs a parameterless constructor for Activator.
		/// </summary>
		private static LadderElement CreateLadderElementOfType(int typeId) {
			// nonPublic: true lets Activator use non-public constructors such as LadderElement's
			// protected one.
			return (LadderElement) Activator.CreateInstance(GetElementTypeById(typeId), nonPublic: true);
		}

		/// <summary>
		/// Reverse lookup by linear scan over the id table; an id not in the table throws
		/// ArgumentException.
		/// </summary>
		private static Type GetElementTypeById(int typeId) {
			foreach (var elementType in _elemntsIds) {
				if (elementType.Value == typeId)
					return elementType.Key;
			}
			throw new ArgumentException($"Type id has not been found in dictionary: {typeId}", nameof(typeId));
		}
	}
}
