/*
 * Ties a strategy object to a module type and its parent type; the constructor takes the parent
 * first.
 */
using System;

namespace IxvoNix.Core.DataIO
{
    public class StrategyBinding<T> where T : class
    {
        public Type ModuleType { get; set; }
        public Type ParentType { get; set; }
        public T Strategy { get; set; }

        public StrategyBinding(Type parent, Type module, T strategy)
        {
            ModuleType = module;
            ParentType = parent;
            Strategy = strategy;
        }
    }
}
