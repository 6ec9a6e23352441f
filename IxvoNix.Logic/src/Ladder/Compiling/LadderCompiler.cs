/*
 * Turns resolved ladder trees into one instruction array. Compile first walks every subnetwork to
 * give each auxiliary variable id a bit address, counting down from the top of memory, into a
 * dictionary that the rules share. Each subnetwork's inner entries are then sorted by ReductionId,
 * and the first rule that applies to an entry compiles it. The result goes into the shared
 * _computedElements dictionary, and after each subnetwork the value of its last dictionary entry
 * is appended to the output.
 */
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Ladder.Compiling.Rules;
using IxvoNix.Logic.Ladder.Exceptions;
using IxvoNix.Logic.Ladder.Resolving.Tree;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Logic.Ladder.Compiling {
	public class LadderCompiler {
		/// <summary>
		/// Highest bit address used; addresses are handed out downward from here, one per distinct
		/// auxiliary variable id.
		/// </summary>
		private const int MEMORY_CELL_MAX_ADDRESS = 1599;

		private readonly Dictionary<LadderTreeEntry, IInstruction[]> _computedElements;
		private readonly Dictionary<Guid, string> _auxiliaryIntermediateVariableAddressesDictionary;
		private readonly Rule[] _compilationRules;
		private readonly ISymbolTable _symbolsTable;

		public LadderCompiler(ISymbolTable symbolTable) {
			_symbolsTable = symbolTable;

			// Both dictionaries are passed by reference to every rule, so entries added here or in
			// Compile are visible to the rules; 64 is only the starting capacity.
			_auxiliaryIntermediateVariableAddressesDictionary = new Dictionary<Guid, string>(64);
			_computedElements = new Dictionary<LadderTreeEntry, IInstruction[]>(64);
			// Order matters: Compile takes the first rule whose DoesApply accepts an entry, so an
			// earlier rule wins when several match.
			_compilationRules = new Rule[] {
				new SerialRuleOne(_auxiliaryIntermediateVariableAddressesDictionary, _computedElements, _symbolsTable),
				new SerialRuleTwo(_auxiliaryIntermediateVariableAddressesDictionary, _computedElements, _symbolsTable),
				new SerialRuleThree(_auxiliaryIntermediateVariableAddressesDictionary, _computedElements, _symbolsTable),
				new SerialRuleFour(_auxiliaryIntermediateVariableAddressesDictionary, _computedElements, _symbolsTable),
				new SerialRuleFive(_auxiliaryIntermediateVariableAddressesDictionary, _computedElements, _symbolsTable),
				new SerialRuleSix(_auxiliaryIntermediateVariableAddressesDictionary, _computedElements, _symbolsTable),
				new ParallelRuleSeven(_auxiliaryIntermediateVariableAddressesDictionary, _computedElements, _symbolsTable), 
				new ParallelRuleEight(_auxiliaryIntermediateVariableAddressesDictionary, _computedElements, _symbolsTable),
				new ParallelRuleNine(_auxiliaryIntermediateVariableAddressesDictionary, _computedElements, _symbolsTable)
			};
		}

		public IInstruction[] Compile(LadderTree[] subnetworks) {
			// The address dictionary is cleared and rebuilt on each call, while _computedElements
			// keeps what earlier calls added.
			PopulateVariablesDictionary(_auxiliaryIntermediateVariableAddressesDictionary, GetMemoryAddressesForAuxiliaryVariables(subnetworks));
			var result = new List<IInstruction>(512);
			foreach (var subnetwork in subnetworks) {
				LadderTreeEntry[] orderedEntries = SortEntriesInSubnetworkByTheirId(subnetwork);
				for (int i = 0; i < orderedEntries.Length; i++) {
					Rule rule = _compilationRules.FirstOrDefault(r => r.DoesApply(orderedEntries[i]));
					if (rule != null) {
						var instructions = rule.Compute(orderedEntries[i]).ToArray();
						// Dictionary.Add throws if this entry was already computed, including by
						// an earlier Compile call on the same tree.
						_computedElements.Add(orderedEntries[i], instructions);
					}
					else {
						// The message names the element by its Target header, or by the entry's
						// Name when Target is null.
						throw new CompilerException($"Element {orderedEntries[i].Target?.Header ?? orderedEntries[i].Name} nie mógł zostać skompilowany.");
					}
				}
				// Only the last dictionary entry's instructions are appended; Last() throws if no
				// entry has been computed yet, for example when the first subnetwork has no entry
				// with two children.
				result.AddRange(_computedElements.Last().Value);
			}
			return result.ToArray();
		}

		private void WriteDeveloperInfoOfElementsToDebug(LadderTreeEntry[] entries) {
			foreach (var entry in entries.SelectMany(x => new[] {x.Left, x.Right}).Distinct()) {
			}
		}

		/// <summary>
		/// Leaves, with a null Left or Right, are dropped, so only combining entries are compiled;
		/// OrderBy is stable, so equal ReductionIds keep traversal order.
		/// </summary>
		private LadderTreeEntry[] SortEntriesInSubnetworkByTheirId(LadderTree subnetwork) =>
			EnumerateEntriesFromSubnetwork(subnetwork.Start)
			.Where(e => e.Left != null && e.Right != null)
			.OrderBy(entry => entry.ReductionId)
			.ToArray();

		/// <summary>
		/// If a Guid repeats, the first address is kept and later ones are ignored.
		/// </summary>
		private void PopulateVariablesDictionary(Dictionary<Guid, string> variableAddressesDictionary, IEnumerable<(Guid id, string address)> newVariableAddresses) {
			variableAddressesDictionary.Clear();
			foreach (var (variableId, address) in newVariableAddresses) {
				if (!variableAddressesDictionary.ContainsKey(variableId)) {
					variableAddressesDictionary.Add(variableId, address);
				}
			}
		}

		/// <summary>
		/// Addresses depend on traversal order: within an entry the input id is checked before the
		/// output id, and an id met again keeps its first address.
		/// </summary>
		IEnumerable<(Guid id, string address)> GetMemoryAddressesForAuxiliaryVariables(LadderTree[] subnetworks) {
			Dictionary<Guid, string> addressesDictionary = new Dictionary<Guid, string>(64);
			foreach (var subnetwork in subnetworks) {
				foreach (var entry in EnumerateEntriesFromSubnetwork(subnetwork.Start)) {
					if (entry.IsAuxiliaryVariableInput && !addressesDictionary.ContainsKey(entry.AuxiliaryVariableInputId)) {
						addressesDictionary.Add(entry.AuxiliaryVariableInputId, GetNextMemoryAddress(addressesDictionary.Count));
					}
					if (entry.IsAuxiliaryVariableOutput && !addressesDictionary.ContainsKey(entry.AuxiliaryVariableOutputId)) {
						addressesDictionary.Add(entry.AuxiliaryVariableOutputId, GetNextMemoryAddress(addressesDictionary.Count));
					}
				}
			}
			return addressesDictionary.Select(pair => (pair.Key, pair.Value));
		}

		private string GetNextMemoryAddress(int count) {
			var address = MEMORY_CELL_MAX_ADDRESS - count;
			// Splits the address into byte and bit: count 0 gives 1599, so %M199.7; count 1 gives
			// %M199.6; count 8 gives 1591, so %M198.7.
			return $"%M{address / 8:0}.{address % 8:0}";
		}

		/// <summary>
		/// Pre-order walk: the entry, then its whole Left subtree, then its Right subtree;
		/// recursion depth equals tree depth.
		/// </summary>
		private IEnumerable<LadderTreeEntry> EnumerateEntriesFromSubnetwork(LadderTreeEntry entry) {
			yield return entry;
			if (entry.Left != null) {
				foreach (var subEntry in EnumerateEntriesFromSubnetwork(entry.Left)) {
					yield return subEntry;
				}
			}
			if (entry.Right != null) {
				foreach (var subEntry in EnumerateEntriesFromSubnetwork(entry.Right)) {
					yield return subEntry;
				}
			}
		}
	}
}
