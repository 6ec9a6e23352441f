/*
 * Ties a virtual I/O strategy to a module type and its parent type. The constructor takes the
 * parent type first and the module type second.
 */
using System;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.DataIO.Interfaces; 
 
namespace IxvoNix.Core.DataIO.VirtualIOStrategies.Bank
{
    internal class StrategyBinding
    {
        public Type ModuleType { get; set; }
        public Type ParentType { get; set; }
        public IVirtualIOStrategy Strategy { get; set; }

        public StrategyBinding(Type _parent, Type _module, IVirtualIOStrategy _strategy)
        {
            ModuleType = _module;
            ParentType = _parent;
            Strategy = _strategy;
        }
    }
}
