/*
 * Adds a list of LED groups to logic point duplication management.
 */
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLC;
using System.Collections.Generic;

namespace IxvoNix.Core
{
    public interface IHasLEDs : IManagesLogicPointsDuplications
    {
        List<LEDGroup> LEDGroups { get; }
    }
}
