/*
 * Public exception type whose only constructor passes its message to Exception.
 */
using System;

namespace IxvoNix.Logic.Ladder.Exceptions
{
    public class VerifierException : Exception
    {
        public VerifierException(string message)
                       : base(message)
        {
        }
    }
}
