/*
 * Exception carrying a message, a numeric code and a retry flag, which default to zero and false.
 */
using System;

namespace IxvoNix.Connect.Protocols.ModbusProtocol
{
    public class ModbusException : Exception
    {
        public bool Retry {get;}
        public int Code {get;}

        public ModbusException(string message, bool retry = false, int code = 0) : base(message)
        {
            Retry = retry;
            Code = code;
        }
    }
}
