/*
 * Matches a serial connection whose second child is a function reduction vertex and whose first
 * child is a source, a contact, a function or either kind of reduction vertex.
 */
using System;
using System.Collections.Generic;
using IxvoNix.Logic.Ladder.Resolving.Tree;
using IxvoNix.Logic.Instructions.Interfaces;

namespace IxvoNix.Logic.Ladder.Compiling.Rules
{
    public class SerialRuleSix : Rule
    {
        public SerialRuleSix(IReadOnlyDictionary<Guid, string> variablesAddresses,
                Dictionary<LadderTreeEntry, IInstruction[]> computedElements,
                ISymbolTable symbolsTable) : base(variablesAddresses, computedElements, symbolsTable)
        {
            V1SupportedTypes = new EntryType[] { EntryType.Source, EntryType.Contact, EntryType.Function, EntryType.LogicReductionVertex, EntryType.FunctionReductionVertex };
            V2SupportedTypes = new EntryType[] { EntryType.FunctionReductionVertex };
        }

        public override IEnumerable<IInstruction> Compute(LadderTreeEntry parentNode)
        {
            // Compute has no yield, so it is an ordinary method, and an inapplicable parent throws
            // ArgumentException at the call itself.
            if (DoesApply(parentNode) == false)
                throw new ArgumentException($"This entry cannot be computed using this rule.");


            var (v1, v2) = ExtractChildNodes(parentNode);


            throw new NotImplementedException("Rule 6 has not been implemented yet.");
        }

        /// <summary>
        /// Applies only when the parent is a serial connection and both children's types are in the
        /// lists set by the constructor; the parent is validated before its children are extracted.
        /// </summary>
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
