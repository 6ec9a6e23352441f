using System;
using System.Linq;

namespace IxvoNix.Connect.Protocols.TALMERENProtocol.Handlers
{
    /// <summary>
    ///     Handler nagłówka.
    /// </summary>
    public class HeaderHandler : FrameHandler
    {
        /// <summary>
        ///     Handles the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <exception cref="TALMERENException"></exception>
        public override void Handle(byte[] data)
        {
            // Requires 0x68 style repeated start bytes and repeated length bytes at offsets 0 to
            // 3.
            if (data[0] == data[3] && data[1] == data[2])
                Next?.Handle(data);
            else
                throw new TALMERENException(BitConverter.ToString(data) + " Header data corrupted: " + BitConverter.ToString(data.Take(4).ToArray()));
        }
    }
}
