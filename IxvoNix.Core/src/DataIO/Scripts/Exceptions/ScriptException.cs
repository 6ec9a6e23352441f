using System;

namespace IxvoNix.Core.DataIO.Scripts.Exceptions
{
    /// <summary>
    /// Thrown when a script line cannot be parsed.
    /// </summary>
    public class ScriptException : Exception
    {
        public ScriptException(string message) : base(message)
        {
        }
    }
}
