/*
 * Compiles a serial connection whose second child is a function by chaining the function's
 * instructions after those of the first child. A source as first child produces a load of TRUE, or
 * of the function's auxiliary output when it has one. Any other first child (a function, contact
 * or logic reduction vertex) emits its own instructions and may first store them to an auxiliary
 * input. A function reduction vertex is not accepted as the first child.
 */
using System;
using System.Collections.Generic;
using IxvoNix.Logic.Ladder.Resolving.Tree;
using IxvoNix.Logic.Instructions.Interfaces;

namespace IxvoNix.Logic.Ladder.Compiling.Rules
{
    public class SerialRuleTwo : Rule
    {
        public SerialRuleTwo(IReadOnlyDictionary<Guid, string> variablesAddresses,
                Dictionary<LadderTreeEntry, IInstruction[]> computedElements,
                ISymbolTable symbolsTable) : base(variablesAddresses, computedElements, symbolsTable)
        {
            V1SupportedTypes = new EntryType[] { EntryType.Source, EntryType.Function, EntryType.Contact, EntryType.LogicReductionVertex };
            V2SupportedTypes = new EntryType[] { EntryType.Function };
        }

        /// <summary>
        /// Nothing runs, not even the check, until the sequence is enumerated, because this is an
        /// iterator.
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
                    // Example: source followed by function F, with no auxiliary variables, emits
                    // "LD TRUE" and then F's instructions.
                    yield return CreateInstruction("LD", "TRUE");
                }

                var instructionsRange = CreateInstructionOrGetInstructionsForElement(v2);

                foreach (var instruction in instructionsRange)
                {
                    yield return instruction;
                }
            }
            else
            {
                var instructionsRange = CreateInstructionOrGetInstructionsForElement(v1);

                foreach (var instruction in instructionsRange)
                {
                    yield return instruction;
                }

                // The store follows the first child's whole range, so the auxiliary variable holds
                // that child's result, not the function's.
                if (v1.IsAuxiliaryVariableInput)
                {
                    yield return CreateInstruction("ST", _variablesAdresses[v1.AuxiliaryVariableInputId]);
                }

                var lastInstructionsRange = CreateInstructionOrGetInstructionsForElement(v2);

                foreach (var instruction in lastInstructionsRange)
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
