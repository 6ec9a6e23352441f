/*
 * Exposes an object's own type and its parent type.
 */
using System;

namespace IxvoNix.Core.Interfaces
{
    public interface ICopyable
    {
        Type Type { get; }
        Type ParentType { get; }
    }
}
