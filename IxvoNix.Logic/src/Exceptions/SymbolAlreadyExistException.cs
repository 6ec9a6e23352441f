/*
 * An exception for a symbol that already exists, with or without a message.
 */
using System;

namespace IxvoNix.Logic.Exceptions
{
    public class SymbolAlreadyExistException : Exception
    {
        public SymbolAlreadyExistException() : base() { }
        public SymbolAlreadyExistException(string message) : base(message) { }
    }
}
