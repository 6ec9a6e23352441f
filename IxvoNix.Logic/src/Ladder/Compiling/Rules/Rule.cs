/*
 * Base class for rules that compile one binary ladder tree vertex into IL instructions. Each
 * subclass fills V1SupportedTypes and V2SupportedTypes in its constructor. DoesApply checks the
 * vertex's connection type and its children's types against those arrays, and Compute then yields
 * instructions. To get a child's instructions, Compute calls
 * CreateInstructionOrGetInstructionsForElement: for a leaf element it builds one load or store
 * instruction, and for a reduction vertex it replays the instructions stored for it in
 * _computedElements. Every instruction built here is visited by an operations resolver bound to
 * the symbol table before Create produces the final instruction.
 */
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Parsers;
using IxvoNix.Logic.Instructions.Services;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.Ladder.Resolving.Tree;
using IxvoNix.Logic.Models;
using System;
using System.Collections.Generic;
using System.Linq;
namespace IxvoNix.Logic.Ladder.Compiling.Rules
{
    public abstract class Rule
    {
        /// <summary>
        /// Maps auxiliary variable ids of tree entries to the address strings used as operands;
        /// subclasses index it directly, so an id with no entry makes the lookup throw
        /// KeyNotFoundException.
        /// </summary>
        protected readonly IReadOnlyDictionary<Guid, string> _variablesAdresses;
        protected readonly ParametersParser _parametersParser;
        /// <summary>
        /// Holds the caller's dictionary by reference, so instructions the caller adds later for
        /// other vertices are visible to this rule. A reduction-vertex child must already be stored
        /// here before a rule that reaches it runs.
        /// </summary>
        protected readonly IReadOnlyDictionary<LadderTreeEntry, IInstruction[]> _computedElements;
        protected readonly ISymbolTable _symbolsTable;
        protected readonly IOperationsResolver _operationsResolver;

        public abstract bool DoesApply(LadderTreeEntry entry);
        public abstract IEnumerable<IInstruction> Compute(LadderTreeEntry entry);

        /// <summary>
        /// Both arrays start empty, so a subclass that sets neither array never passes the type
        /// checks in DoesApply.
        /// </summary>
        protected EntryType[] V1SupportedTypes = new EntryType[0];
        protected EntryType[] V2SupportedTypes = new EntryType[0];

        public Rule(IReadOnlyDictionary<Guid, string> variablesAddresses, Dictionary<LadderTreeEntry, IInstruction[]> computedElements, ISymbolTable symbolsTable)
        {
            _variablesAdresses = variablesAddresses ?? throw new ArgumentNullException("variablesAddresses", "Addresses dictionary cannot be null");
            _symbolsTable = symbolsTable ?? throw new ArgumentNullException("symbolsTable", "Symbols table cannot be null");
            _computedElements = computedElements ?? throw new ArgumentNullException("computedElements", "Computed elements dictionary cannot be null");
            _operationsResolver = new OperationsResolver(_symbolsTable);
            _parametersParser = new ParametersParser();
        }

        /// <summary>
        /// The left child is treated as v1 and the right child as v2 throughout the rules.
        /// </summary>
        protected (LadderTreeEntry item1, LadderTreeEntry item2) ExtractChildNodes(LadderTreeEntry entry)
        {
            return (entry.Left, entry.Right);
        }

        /// <summary>
        /// Checks only the shape of the entry: non-null, both children present, a reduction-vertex
        /// type, and a serial or parallel connection. Whether a specific rule matches is decided
        /// afterwards by its own DoesApply.
        /// </summary>
        protected void ValidateParameter(LadderTreeEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry", "Entry for computing cannot be null.");
            }

            if (entry.Left == null || entry.Right == null)
            {
                throw new ArgumentException("Nodes of entry for computing both need to have value.");
            }

            if (entry.Type != EntryType.FunctionReductionVertex && entry.Type != EntryType.LogicReductionVertex)
            {
                throw new ArgumentException("Entry for computing has unsupported type.");
            }

            if (entry.ConnectionType != EntryConnectionType.Parallel && entry.ConnectionType != EntryConnectionType.Serial)
            {
                throw new ArgumentException($"Entry has invalid connection type. Value: {entry.ConnectionType}");
            }
        }

        protected IInstruction CreateInstruction(string instruction, string parameter = "")
        {
            // A null, empty or whitespace-only parameter becomes ILParam.Empty. Otherwise the
            // string is parsed and only the first parsed parameter is kept, and First throws if
            // the parser yields none.
            var param = string.IsNullOrWhiteSpace(parameter) ? ILParam.Empty : _parametersParser.Parse(parameter).First();
            var il = new ILOperation(instruction, param);

            il.Visit(_operationsResolver);

            return il.Create();
        }

        protected IInstruction CreateExpression(string instruction, string parameter = "")
        {
            // Unlike CreateInstruction, this uses IsNullOrEmpty, so a whitespace-only parameter is
            // passed to the parser here instead of becoming empty.
            var param = string.IsNullOrEmpty(parameter) ? ILParam.Empty : _parametersParser.Parse(parameter).First();
            var il = new ILExpression(instruction, param);

            il.Visit(_operationsResolver);

            return il.Create();
        }

        protected IEnumerable<IInstruction> CreateInstructionOrGetInstructionsForElement(LadderTreeEntry target)
        {
            // Leaf entries produce exactly one instruction, whose opcode depends on the element's
            // class and whose operand is the element's signal. Entries of any other type, such as
            // Source, produce nothing.
            if (target.Type == EntryType.Coil || target.Type == EntryType.Contact || target.Type == EntryType.Function)
            {
                yield return CreateInstruction(GetInstructionForTargetElement(target.Target), target.Target.Signal);
            }
            else if (target.Type == EntryType.FunctionReductionVertex || target.Type == EntryType.LogicReductionVertex)
            {
                // Replays the instructions compiled earlier for this vertex in their stored order.
                foreach (var il in _computedElements[target])
                {
                    yield return il;
                }
            }
        }

        protected string GetInstructionForTargetElement(LadderElement target)
        {
            // Patterns are tested top to bottom, so an element matching several cases gets the
            // opcode of the first. Any element class not listed throws NotSupportedException.
            switch (target)
            {
                case NormallyOpenContact _:
                    return "LD";
                case NormallyClosedContact _:
                    return "LDN";
                case NegatedCoil _:
                    return "STN";
                case SetCoil _:
                    return "S";
                case ResetCoil _:
                    return "R";
                case Coil _:
                    return "ST";
                default:
                    throw new NotSupportedException("Specified target type is not supported.");
            }
        }

        protected static bool IsSerialConnection(LadderTreeEntry entry)
        {
            return entry.ConnectionType == EntryConnectionType.Serial;
        }

        /// <summary>
        /// Compares the child's type against the array set by the subclass constructor.
        /// </summary>
        protected bool IsV1TypeSupported(LadderTreeEntry v1)
        {
            return V1SupportedTypes.Contains(v1.Type);
        }

        protected bool IsV2SupportedType(LadderTreeEntry v2)
        {
            return V2SupportedTypes.Contains(v2.Type);
        }

        protected bool IsParallelConnection(LadderTreeEntry parentNode)
        {
            return parentNode.ConnectionType == EntryConnectionType.Parallel;
        }
    }
}
