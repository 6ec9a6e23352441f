/*
 * Compiles a serial connection whose second child is a contact into load and AND instructions.
 * DoesApply accepts the parent only when it is a serial connection and both children have
 * supported types. Compute checks that again. It then either loads the contact directly when the
 * first child is the source, or emits the first child's instructions and ANDs the contact onto
 * them. Auxiliary variables are loaded before these steps, or stored between them, when the tree
 * entries mark them.
 */
using System;
using System.Collections.Generic;
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.Ladder.Resolving.Tree;
using IxvoNix.Logic.Instructions.Interfaces;

namespace IxvoNix.Logic.Ladder.Compiling.Rules
{
    public class SerialRuleOne : Rule
    {
        public SerialRuleOne(IReadOnlyDictionary<Guid, string> variablesAddresses,
                Dictionary<LadderTreeEntry, IInstruction[]> computedElements,
                ISymbolTable symbolsTable) : base(variablesAddresses, computedElements, symbolsTable)
        {
            V1SupportedTypes = new EntryType[] { EntryType.Source, EntryType.Function, EntryType.LogicReductionVertex, EntryType.FunctionReductionVertex, EntryType.Contact };
            V2SupportedTypes = new EntryType[] { EntryType.Contact };
        }

        /// <summary>
        /// Because this is an iterator, nothing runs, not even the DoesApply check and its
        /// exception, until the result is first enumerated.
        /// </summary>
        public override IEnumerable<IInstruction> Compute(LadderTreeEntry parentNode)
        {
            if (DoesApply(parentNode) == false)
                throw new ArgumentException($"This entry cannot be computed using this rule.");

            var (v1, v2) = ExtractChildNodes(parentNode);

            var inputSignal = v2.Target;

            // A normally closed contact uses the negated form; any step that has already loaded a
            // value switches the operation to ANDN or AND.
            var inputOperation = (inputSignal is NormallyClosedContact) ? "LDN" : "LD";

            var inputParameter = inputSignal.Signal;

            if (parentNode.IsAuxiliaryVariableOutput)
            {
                yield return CreateInstruction("LD", _variablesAdresses[parentNode.AuxiliaryVariableOutputId]);
                inputOperation = (inputSignal is NormallyClosedContact) ? "ANDN" : "AND";
            }

            if (v1.Type == EntryType.Source)
            {
                if (v2.IsAuxiliaryVariableOutput)
                {
                    yield return CreateInstruction("LD", _variablesAdresses[v2.AuxiliaryVariableOutputId]);
                    inputOperation = (inputSignal is NormallyClosedContact) ? "ANDN" : "AND";
                }

                // Example: source followed by a normally open contact A, with no auxiliary
                // variables, emits just "LD A".
                yield return CreateInstruction(inputOperation, inputParameter);
            }
            else
            {
                var instructionsRangle = CreateInstructionOrGetInstructionsForElement(v1);

                foreach (var instruction in instructionsRangle)
                {
                    yield return instruction;
                }

                if (v1.IsAuxiliaryVariableInput)
                {
                    yield return CreateInstruction("ST", _variablesAdresses[v1.AuxiliaryVariableInputId]);
                }

                // The first child's result is already loaded at this point, so the contact is
                // always combined with AND or ANDN.
                inputOperation = (inputSignal is NormallyClosedContact) ? "ANDN" : "AND";
                yield return CreateInstruction(inputOperation, inputParameter);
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
