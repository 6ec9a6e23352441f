/*
 * An exception for a symbol that is not found, with or without a message.
 */
using System;

namespace IxvoNix.Logic.Exceptions
{
    public class SymbolNotFoundException : Exception
    {
        public SymbolNotFoundException( ) : base() { }
        public SymbolNotFoundException(string message) : base(message) { }
    }
}
