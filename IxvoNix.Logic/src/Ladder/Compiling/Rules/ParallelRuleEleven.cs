using System;
using System.Collections.Generic;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.Ladder.Resolving.Tree;

namespace IxvoNix.Logic.Ladder.Compiling.Rules
{
    /// <summary>
    /// v1 node is represented as contact, function vertex or logic block.
    /// v2 node is represented as contact, function vertex or logic block.
    /// Parent node is represented by a vertex that is connected using parallel terminology and is outputing to a variable.
    /// Logic: LD <output variable id>
    ///        AND(<parameters for v1 node computation>)
    ///        OR <element in v2 node> / OR (<parameters for v2 node computation>)
    /// </summary>
    public class ParallelRuleEleven : Rule
    {
        public ParallelRuleEleven(IReadOnlyDictionary<Guid, string> variablesAddresses, Dictionary<LadderTreeEntry, IInstruction[]> computedElements, ISymbolTable symbolsTable) : base(variablesAddresses, computedElements, symbolsTable)
        {
            V1SupportedTypes = new[] { EntryType.Contact, EntryType.FunctionReductionVertex, EntryType.LogicReductionVertex, EntryType.Function };
            V2SupportedTypes = new[] { EntryType.Contact, EntryType.FunctionReductionVertex, EntryType.LogicReductionVertex, EntryType.Function };
        }

        public override IEnumerable<IInstruction> Compute(LadderTreeEntry parentNode)
        {
            if (!DoesApply(parentNode))
            {
                throw new ArgumentException("This entry cannot be computed using this rule.");
            }

            (LadderTreeEntry v1, LadderTreeEntry v2) = ExtractChildNodes(parentNode);

            // This rule applies only to parents with an auxiliary output, so the load is
            // unconditional here.
            yield return CreateInstruction("LD", _variablesAdresses[parentNode.AuxiliaryVariableOutputId]);

            // An empty AND bracket wraps v1's instructions; it is closed by the final ")".
            yield return CreateExpression("AND", "");

            foreach (var il in CreateInstructionOrGetInstructionsForElement(v1))
            {
                yield return il;
            }

            // A single contact needs no bracket, so it is ORed directly. A normally closed contact
            // becomes ORN.
            if(v2.Type == EntryType.Contact)
            {
                var target = v2.Target;
                string operation = target is NormallyClosedContact ? "ORN" : "OR";
                string parameter = target.Signal;
                yield return CreateInstruction(operation, parameter);
            }
            else
            {
                // Any other v2 gets its own OR bracket, closed just below, so its full computation
                // is ORed as one term.
                yield return CreateExpression("OR", "");

                foreach (var il in CreateInstructionOrGetInstructionsForElement(v2))
                {
                    yield return il;
                }

                yield return CreateInstruction(")", "");
            }

            // This closes the AND bracket opened after the initial load.
            yield return CreateInstruction(")", "");
        }

        public override bool DoesApply(LadderTreeEntry parentNode)
        {
            ValidateParameter(parentNode);

            (LadderTreeEntry v1, LadderTreeEntry v2) = ExtractChildNodes(parentNode);

            // Parallel parents without an auxiliary output are left to other parallel rules.
            return IsParallelConnection(parentNode) && IsUseOfOutputVariableDeclared(parentNode) && IsV1TypeSupported(v1) && IsV2SupportedType(v2);
        }

        private bool IsUseOfOutputVariableDeclared(LadderTreeEntry parentNode)
        {
            return parentNode.IsAuxiliaryVariableOutput;
        }
    }
}
