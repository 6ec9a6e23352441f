/*
 * Public exception type with two constructors, one without a message and one that passes a message
 * to Exception.
 */
using System;

namespace IxvoNix.Logic.Ladder.Exceptions
{
    public class GraphConstructorException : Exception
    {
        public GraphConstructorException()
        {
        }

        public GraphConstructorException(string message)
            : base(message)
        {
        }

    }
}
