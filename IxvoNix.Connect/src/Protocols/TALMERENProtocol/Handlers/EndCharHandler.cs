using System;
using System.Linq;

namespace IxvoNix.Connect.Protocols.TALMERENProtocol.Handlers
{
    /// <summary>
    ///     Handler final char.
    /// </summary>
    public class EndCharHandler : FrameHandler
    {
        /// <summary>
        ///     Handles the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <exception cref="TALMERENException"></exception>
        public override void Handle(byte[] data)
        {
            // Last() throws on an empty array.
            if (data.Last() == 0x16)
                Next?.Handle(data);
            else
                throw new TALMERENException(BitConverter.ToString(data) + " Bad last hex, received: " + Convert.ToString(data.Last(), 16));
        }
    }
}
