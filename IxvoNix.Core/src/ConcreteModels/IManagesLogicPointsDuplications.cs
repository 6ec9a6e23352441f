/*
 * Exposes a parent type and the objects that use logic point duplication.
 */
using System;
using System.Collections.Generic;
using IxvoNix.Core.Interfaces;

namespace IxvoNix.Core.ConcreteModels
{
    public interface IManagesLogicPointsDuplications
    {
        Type ParentType { get; }

        IEnumerable<IUsesLogicPointsDuplication> GetLogicPointManagers();
    }
}
