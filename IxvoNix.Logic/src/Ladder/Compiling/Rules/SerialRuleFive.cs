/*
 * Compiles a serial vertex whose right child is a logic reduction vertex, emitting v1's
 * instructions, storing the result into v1's auxiliary input variable when one is declared, and
 * then ANDing in v2's instructions. The leading LD of the parent's auxiliary output is emitted
 * first whenever the parent declares one. A Source on the left is handled separately: only v2's
 * instructions are emitted, with no brackets.
 */
using System;
using System.Collections.Generic;
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Resolving.Tree;

namespace IxvoNix.Logic.Ladder.Compiling.Rules
{
    /// <summary>
    /// v1 node is represented by a source, contact, function, function vertex or logic block.
    /// v2 node is represented by a logic reduction vertex.
    /// Parent node is represented by a vertex that is connected using serial terminology.
    /// Logic: LD <output variable from parent node>
    ///        (<parameters for v1 node computation> ST <output variable E from v1 node>)
    ///        AND(<parameters for v2 node computation> ST <output variable E from v1 node>)
    /// </summary>
    public class SerialRuleFive : Rule
    {
        /// <summary>
        /// v1 may be a source, contact, function or either kind of reduction vertex, but v2 must be
        /// a logic reduction vertex.
        /// </summary>
        public SerialRuleFive(IReadOnlyDictionary<Guid, string> variablesAddresses, Dictionary<LadderTreeEntry, IInstruction[]> computedElements, ISymbolTable symbolsTable) : base(variablesAddresses, computedElements, symbolsTable)
        {
            V1SupportedTypes = new[] { EntryType.Source, EntryType.Contact, EntryType.Function, EntryType.LogicReductionVertex, EntryType.FunctionReductionVertex };
            V2SupportedTypes = new[] { EntryType.LogicReductionVertex };
        }

        public override IEnumerable<IInstruction> Compute(LadderTreeEntry parentNode)
        {
            // DoesApply runs only when enumeration starts, so a mismatch throws on the first
            // MoveNext, not at the call.
            if (!DoesApply(parentNode))
            {
                throw new ArgumentException("This entry cannot be computed using this rule.");
            }

            (LadderTreeEntry v1, LadderTreeEntry v2) = ExtractChildNodes(parentNode);

            if (parentNode.IsAuxiliaryVariableOutput)
            {
                yield return CreateInstruction("LD", _variablesAdresses[parentNode.AuxiliaryVariableOutputId]);
            }

            // With a Source on the left, nothing is emitted for v1 and no AND bracket is opened,
            // so none is closed.
            if (v1.Type == EntryType.Source)
            {
                foreach (var il in CreateInstructionOrGetInstructionsForElement(v2))
                {
                    yield return il;
                }
            }
            else
            {
                foreach (var il in CreateInstructionOrGetInstructionsForElement(v1))
                {
                    yield return il;
                }

                // Saves the current result into v1's auxiliary input variable before v2 is
                // combined with it.
                if (v1.IsAuxiliaryVariableInput)
                {
                    yield return CreateInstruction("ST", _variablesAdresses[v1.AuxiliaryVariableInputId]);
                }

                if (v2.IsAuxiliaryVariableOutput)
                {
                    // When v2 declares an auxiliary output, an AND expression carrying that
                    // variable is emitted first. A second, operand-less AND bracket then wraps
                    // v2's instructions and is closed right after them.
                    yield return CreateExpression("AND", _variablesAdresses[v2.AuxiliaryVariableOutputId]);
                    yield return CreateExpression("AND", "");
                    foreach (var il in CreateInstructionOrGetInstructionsForElement(v2))
                    {
                        yield return il;
                    }

                    yield return CreateInstruction(")", "");
                }
                else
                {
                    // Without an output variable on v2, a single AND bracket wraps v2's
                    // instructions.
                    yield return CreateExpression("AND", "");
                    foreach (var il in CreateInstructionOrGetInstructionsForElement(v2))
                    {
                        yield return il;
                    }
                }

                // Closes the AND bracket opened at the start of either branch above; it is emitted
                // in both branches.
                yield return CreateInstruction(")", "");
            }
        }

        private IInstruction TransformInstructionToUseState(IInstruction instruction)
        {
            if (instruction.Name == "LD" || instruction.Name == "LDN")
            {
                var isNegated = string.Equals(instruction.Name, "LDN");

                var toReturn = CreateInstruction(isNegated ? "ANDN" : "AND", "") as Instruction;
                toReturn.Argument = instruction.Argument;
                toReturn.Index = instruction.Index;
                return toReturn;
            }

            return instruction;
        }

        /// <summary>
        /// ValidateParameter throws on a malformed vertex; only a well-formed vertex yields false
        /// when it is not serial or its children's types don't match.
        /// </summary>
        public override bool DoesApply(LadderTreeEntry parentNode)
        {
            ValidateParameter(parentNode);
            (LadderTreeEntry v1, LadderTreeEntry v2) = ExtractChildNodes(parentNode);

            return IsSerialConnection(parentNode) && IsV1TypeSupported(v1) && IsV2SupportedType(v2);
        }
    }
}
