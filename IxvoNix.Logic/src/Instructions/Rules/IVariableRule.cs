/*
 * Checks a variable against the tuple resolved for it.
 */
using IxvoNix.Logic.Instructions.Models.Data;
using IxvoNix.Logic.Instructions.Models.Symbols;

namespace IxvoNix.Logic.Instructions.Rules
{
    public interface IVariableRule
    {
        void Check(Variable variable, ParameterTuple tuple);
    }
}
