using System;
using System.Collections.Generic;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Ladder.Resolving.Tree;

namespace IxvoNix.Logic.Ladder.Compiling.Rules
{
    /// <summary>
    /// v1 node is represented by a contact, function vertex or logic block.
    /// v2 node is represented by a function.
    /// Parent node is represented by a vertex that is connected using serial terminology.
    /// Logic: LD <output variable from parent node>
    ///        (<parameters for v1 node computation> ST <input variable of v2 node>)
    /// </summary>
    public class SerialRuleFour : Rule
    {
        public SerialRuleFour(IReadOnlyDictionary<Guid, string> variablesAddresses, Dictionary<LadderTreeEntry, IInstruction[]> computedElements, ISymbolTable symbolsTable) : base(variablesAddresses, computedElements, symbolsTable)
        {
            // Unlike SerialRuleFive, Source is not accepted for v1.
            V1SupportedTypes = new[] { EntryType.Contact, EntryType.LogicReductionVertex, EntryType.FunctionReductionVertex };
            V2SupportedTypes = new[] { EntryType.Function };
        }

        public override IEnumerable<IInstruction> Compute(LadderTreeEntry parentNode)
        {
            if (!DoesApply(parentNode))
            {
                throw new ArgumentException("This entry cannot be computed using this rule.");
            }

            (LadderTreeEntry v1, LadderTreeEntry v2) = ExtractChildNodes(parentNode);

            if (parentNode.IsAuxiliaryVariableOutput)
            {
                // The parent's auxiliary output is loaded before v1's instructions when it is
                // present.
                yield return CreateInstruction("LD", _variablesAdresses[parentNode.AuxiliaryVariableOutputId]);
            }

            foreach (var il in CreateInstructionOrGetInstructionsForElement(v1))
            {
                yield return il;
            }

            // v2's own function instruction is not emitted here. Only v1's result is stored into
            // v2's auxiliary input, and without that input nothing follows v1.
            if (v2.IsAuxiliaryVariableInput)
            {
                yield return CreateInstruction("ST", _variablesAdresses[v2.AuxiliaryVariableInputId]);
            }
        }

        public override bool DoesApply(LadderTreeEntry parentNode)
        {
            ValidateParameter(parentNode);

            (LadderTreeEntry v1, LadderTreeEntry v2) = ExtractChildNodes(parentNode);

            return IsSerialConnection(parentNode) && IsV1TypeSupported(v1)
                && IsV2SupportedType(v2);
        }
    }
}
