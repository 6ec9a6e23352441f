using System;

namespace IxvoNix.Connect.Protocols.TALMERENProtocol
{
    /// <summary>
    /// Wyjątek rzucany przez protokół TALMEREN.
    /// </summary>
    public class TALMERENException : Exception
    {
        /// <summary>
        /// Kod wyjątku
        /// </summary>
        public byte Code { get; set; }

        /// <summary>
        /// Czy wyjątek może zostać ponowioy.
        /// </summary>
        public bool CanRetry { get; set; }

        /// <summary> Konstruktor.
        /// </summary>
        public TALMERENException() : base()
        {
        }


        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="message"></param>
        public TALMERENException(string message) : base (message)
        {
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="message">Treść wyjątku</param>
        /// <param name="code">Kod wyjątku</param>
        public TALMERENException(string message, byte code) : base(message)
        {
            // Code is left at 0 by the other constructors; TALMERENProtocol maps 0xE0 to NO_RESPONSE
            // and any other code to ERROR_RETRY.
            Code = code;
        }
    }
}
