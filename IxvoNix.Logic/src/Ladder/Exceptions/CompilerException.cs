/*
 * Internal, Serializable exception that carries only a message; the ladder tree constructor throws
 * it when reduction fails.
 */
using System;

namespace IxvoNix.Logic.Ladder.Exceptions
{
    [Serializable]
    class CompilerException : Exception
    {
        public CompilerException(string message)
            : base(message)
        {
        }
    }
}
