/*
 * An exception for invalid logic, with or without a message.
 */
using System;

namespace IxvoNix.Logic.Exceptions
{
    public class LogicInvalidException : Exception
    {
        public LogicInvalidException() : base( ) { }
        public LogicInvalidException(string message) : base(message) { }
    }
}
