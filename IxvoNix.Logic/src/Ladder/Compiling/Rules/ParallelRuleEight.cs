using System;
using System.Collections.Generic;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Resolving.Tree;

namespace IxvoNix.Logic.Ladder.Compiling.Rules
{
    /// <summary>
    /// v1 node is represented by contact, function vertex or logic block.
    /// v2 node is represented only by a function.
    /// Parent node is represented by a vertex that is connected using parallel terminology.
    /// Logic: (<parameters for v1 node computation>)
    ///        (<parameters for v2 node computation>)
    ///  +--->OR
    /// </summary>
    public class ParallelRuleEight : Rule
    {
        public ParallelRuleEight(IReadOnlyDictionary<Guid, string> variablesAddresses, Dictionary<LadderTreeEntry, IInstruction[]> computedElements, ISymbolTable symbolsTable) : base(variablesAddresses, computedElements, symbolsTable)
        {
            V1SupportedTypes = new[] { EntryType.Contact, EntryType.Function, EntryType.FunctionReductionVertex, EntryType.LogicReductionVertex };
            V2SupportedTypes = new[] { EntryType.Function };
        }

        /// <summary>
        /// The body is an iterator, so the DoesApply check and its exception run only when the
        /// result is first enumerated, not when Compute is called.
        /// </summary>
        public override IEnumerable<IInstruction> Compute(LadderTreeEntry parentNode)
        {
            if (!DoesApply(parentNode))
            {
                throw new ArgumentException("This entry cannot be computed using this rule.");
            }

            (LadderTreeEntry v1, LadderTreeEntry v2) = ExtractChildNodes(parentNode);

            // When the parent has an auxiliary output, its value is loaded before both branches,
            // so the branch results are combined with that value.
            if (parentNode.IsAuxiliaryVariableOutput)
            {
                yield return CreateInstruction("LD", _variablesAdresses[parentNode.AuxiliaryVariableOutputId]);
            }

            foreach (var il in CreateInstructionOrGetInstructionsForElement(v1))
            {
                yield return il;
            }

            // The OR bracket takes no operand; it combines v1's result with the v2 computation.
            yield return CreateExpression("OR", "");

            foreach (var il in CreateInstructionOrGetInstructionsForElement(v2))
            {
                yield return il;
            }

            // This closes the bracket opened by the OR expression above.
            yield return CreateInstruction(")", "");
        }

        public override bool DoesApply(LadderTreeEntry parentNode)
        {
            ValidateParameter(parentNode);

            (LadderTreeEntry v1, LadderTreeEntry v2) = ExtractChildNodes(parentNode);

            // The parent must be parallel, v1 may be a contact, function or reduction vertex, and
            // v2 may be only a function.
            return IsParallelConnection(parentNode) && IsV1TypeSupported(v1) && IsV2SupportedType(v2);
        }
    }
}
