/*
 * Pairs an input value and an output value of type T with a random Guid created at construction.
 * All three properties stay settable afterwards.
 */
using System;

namespace IxvoNix.Logic.Ladder.Resolving.Tree
{
    public class AuxiliaryVariableDefinition<T>
    {
        public Guid Id    { get; set; }
        public T    Input  { get; set; }
        public T    Output { get; set; }

        public AuxiliaryVariableDefinition(T input, T output)
        {
            Id     = Guid.NewGuid();
            Input  = input;
            Output = output;
        }
    }
}
