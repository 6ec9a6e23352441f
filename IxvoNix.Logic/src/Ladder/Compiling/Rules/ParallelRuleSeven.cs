using System;
using System.Collections.Generic;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.Ladder.Resolving.Tree;

namespace IxvoNix.Logic.Ladder.Compiling.Rules
{
    /// <summary>
    /// v1 node is represented by source, contact, function, function vertex or logic block.
    /// v2 node is represented only by contact.
    /// Parent node is represented by a vertex that is connected using parallel terminology.
    /// Logic: <element/function in v1 node> <parameter>
    /// |    OR(N) <element in v2 node>
    /// </summary>
    public class ParallelRuleSeven : Rule
    {
        public ParallelRuleSeven(IReadOnlyDictionary<Guid, string> variablesAddresses, Dictionary<LadderTreeEntry, IInstruction[]> computedElements, ISymbolTable symbolsTable) : base(variablesAddresses, computedElements, symbolsTable)
        {
            // Source is accepted for v1. CreateInstructionOrGetInstructionsForElement emits
            // nothing for it, so the output is then just the single OR/ORN.
            V1SupportedTypes = new[] { EntryType.Source, EntryType.Contact, EntryType.Function, EntryType.FunctionReductionVertex, EntryType.LogicReductionVertex };
            V2SupportedTypes = new[] { EntryType.Contact };
        }

        public override IEnumerable<IInstruction> Compute(LadderTreeEntry parentNode)
        {
            if (!DoesApply(parentNode))
            {
                throw new ArgumentException("This entry cannot be computed using this rule.");
            }

            (LadderTreeEntry v1, LadderTreeEntry v2) = ExtractChildNodes(parentNode);

            // The contact's operation and signal are read before v1 is emitted, but they are
            // yielded only after v1's instructions.
            var target = v2.Target;
            // A normally closed contact gives ORN, so the negation happens in the OR itself.
            string targetOperation = target is NormallyClosedContact ? "ORN" : "OR";
            string targetParameter = target.Signal;
            foreach (var il in CreateInstructionOrGetInstructionsForElement(v1))
            {
                yield return il;
            }

            yield return CreateInstruction(targetOperation, targetParameter);
        }

        public override bool DoesApply(LadderTreeEntry parentNode)
        {
            ValidateParameter(parentNode);

            (LadderTreeEntry v1, LadderTreeEntry v2) = ExtractChildNodes(parentNode);

            return IsParallelConnection(parentNode) && IsV1TypeSupported(v1) && IsV2SupportedType(v2);
        }
    }
}
