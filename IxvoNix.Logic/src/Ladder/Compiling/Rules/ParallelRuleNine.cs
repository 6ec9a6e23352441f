using System;
using System.Collections.Generic;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Resolving.Tree;

namespace IxvoNix.Logic.Ladder.Compiling.Rules
{
    /// <summary>
    /// v1 node is represented by contact, logic block or function node.
    /// v2 node is represented with logic block.
    /// Parent node is represented by a vertex that is connected using parallel terminology.
    /// Logic: (<parameters for v1 node computation>)
    ///        (<parameters for v2 node computation>)
    ///  +--->OR
    ///  +--->AND <output variable used from parent node>
    /// </summary>
    public class ParallelRuleNine : Rule
    {
        public ParallelRuleNine(IReadOnlyDictionary<Guid, string> variablesAddresses, Dictionary<LadderTreeEntry, IInstruction[]> computedElements, ISymbolTable symbolsTable) : base(variablesAddresses, computedElements, symbolsTable)
        {
            V1SupportedTypes = new[] { EntryType.Contact, EntryType.Function, EntryType.LogicReductionVertex, EntryType.FunctionReductionVertex };
            V2SupportedTypes = new[] { EntryType.LogicReductionVertex };
        }

        public override IEnumerable<IInstruction> Compute(LadderTreeEntry parentNode)
        {
            if (!DoesApply(parentNode))
            {
                throw new ArgumentException("This entry cannot be computed using this rule.");
            }

            (LadderTreeEntry v1, LadderTreeEntry v2) = ExtractChildNodes(parentNode);

            // v1's instructions come first and load the accumulator that the OR bracket combines
            // with.
            foreach (var item1Instruction in CreateInstructionOrGetInstructionsForElement(v1))
            {
                yield return item1Instruction;
            }

            yield return CreateExpression("OR", string.Empty);

            foreach (var item2Instruction in CreateInstructionOrGetInstructionsForElement(v2))
            {
                yield return item2Instruction;
            }

            // This closes the OR bracket around v2's computed instructions.
            yield return CreateInstruction(")", string.Empty);

            // Unlike rules Eight and Eleven, the parent's auxiliary output is ANDed after the OR
            // rather than loaded first.
            if (parentNode.IsAuxiliaryVariableOutput)
            {
                yield return CreateInstruction("AND", _variablesAdresses[parentNode.AuxiliaryVariableOutputId]);
            }
        }

        public override bool DoesApply(LadderTreeEntry parentNode)
        {
            ValidateParameter(parentNode);

            (LadderTreeEntry v1, LadderTreeEntry v2) = ExtractChildNodes(parentNode);

            // v2 must be a logic reduction vertex; all four v1 types are accepted.
            return IsParallelConnection(parentNode) && IsV1TypeSupported(v1) && IsV2SupportedType(v2);
        }
    }
}
