/*
 * Checks one parameter of an operation, together with its resolved tuple and its position.
 */
using IxvoNix.Logic.Instructions.Models.Data;
using IxvoNix.Logic.Instructions.Parsers;

namespace IxvoNix.Logic.Instructions.Rules
{
    public interface IOperationRule
    {
        void Check(
            string operation,
            ILParam parameter,
            ParameterTuple tuple,
            int order );
    }
}
