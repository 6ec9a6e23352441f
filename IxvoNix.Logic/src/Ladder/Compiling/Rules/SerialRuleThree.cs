/*
 * Compiles a serial connection that ends in a coil. The coil's instructions follow either a
 * constant load or the instructions of the first child, which must be the source or a reduction
 * vertex. When the parent has an auxiliary output, that output is loaded first. When the first
 * child feeds an auxiliary input, its result is stored there before the coil's instructions.
 */
using System;
using System.Collections.Generic;
using IxvoNix.Logic.Ladder.Resolving.Tree;
using IxvoNix.Logic.Instructions;
using IxvoNix.Logic.Instructions.Interfaces;

namespace IxvoNix.Logic.Ladder.Compiling.Rules
{
    public class SerialRuleThree : Rule
    {
        public SerialRuleThree(IReadOnlyDictionary<Guid, string> variablesAddresses,
                Dictionary<LadderTreeEntry, IInstruction[]> computedElements,
                ISymbolTable symbolsTable) : base(variablesAddresses, computedElements, symbolsTable)
        {
            V1SupportedTypes = new EntryType[] { EntryType.Source, EntryType.LogicReductionVertex, EntryType.FunctionReductionVertex };
            V2SupportedTypes = new EntryType[] { EntryType.Coil };
        }

        /// <summary>
        /// Because this is an iterator, the applicability check and its ArgumentException run only
        /// on first enumeration.
        /// </summary>
        public override IEnumerable<IInstruction> Compute(LadderTreeEntry parentNode)
        {
            if (DoesApply(parentNode) == false)
                throw new ArgumentException($"This entry cannot be computed using this rule.");

            var (v1, v2) = ExtractChildNodes(parentNode);

            if (parentNode.IsAuxiliaryVariableOutput)
            {
                yield return CreateInstruction("LD", _variablesAdresses[parentNode.AuxiliaryVariableOutputId]);
            }

            if (v1.Type == EntryType.Source)
            {
                if (v2.IsAuxiliaryVariableOutput)
                {
                    yield return CreateInstruction("LD", _variablesAdresses[v2.AuxiliaryVariableOutputId]);
                }
                else
                {
                    // When nothing is computed before the coil, TRUE is loaded so the coil has a
                    // value. Example: source followed by coil Q, with no auxiliary variables,
                    // emits "LD TRUE" and then Q's instructions.
                    yield return CreateInstruction("LD", "TRUE");
                }

                var instructionRange = CreateInstructionOrGetInstructionsForElement(v2);

                foreach (var instruction in instructionRange)
                {
                    yield return instruction;
                }
            }
            else
            {
                // Contacts and functions are not accepted as the first child, so this branch
                // handles only reduction vertices.
                var instructionRange = CreateInstructionOrGetInstructionsForElement(v1);

                foreach (var instruction in instructionRange)
                {
                    yield return instruction;
                }

                if (v1.IsAuxiliaryVariableInput)
                {
                    // The store sits between the two ranges, so it saves the first child's result
                    // before the coil's instructions follow.
                    yield return CreateInstruction("ST", _variablesAdresses[v1.AuxiliaryVariableInputId]);
                }

                var lastInstructionRange = CreateInstructionOrGetInstructionsForElement(v2);

                foreach (var instruction in lastInstructionRange)
                {
                    yield return instruction;
                }
            }
        }

        public override bool DoesApply(LadderTreeEntry parentNode)
        {
            ValidateParameter(parentNode);

            var (v1, v2) = ExtractChildNodes(parentNode);

            return (IsSerialConnection(parentNode) &&
                    IsV1TypeSupported(v1) &&
                    IsV2SupportedType(v2));
        }
    }
}
