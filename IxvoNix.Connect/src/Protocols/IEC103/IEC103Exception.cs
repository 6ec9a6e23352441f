/*
 * Exception type for the IEC103 protocol layer, offering the usual exception constructors plus one
 * that also stores a byte code alongside the message.
 */
namespace IxvoNix.Connect.Protocols.IEC103
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>Clasa de tip exceptie pentru abstractia protocoalelor IEC103</summary>
    public class IEC103Exception : Exception
    {
        public IEC103Exception()
        {
        }

        public IEC103Exception(string message) : base(message)
        {
        }

        public IEC103Exception(string message, Exception innerException) : base(message, innerException)
        {
        }

        public IEC103Exception(string message, byte code) : base(message)
        {
            this.Code = code;
        }

        #region Properties

        /// <summary>
        /// Stays 0 unless the (message, code) constructor is used or the setter is called
        /// afterwards.
        /// </summary>
        public byte Code { get; set; }

        #endregion Properties

        protected IEC103Exception(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
