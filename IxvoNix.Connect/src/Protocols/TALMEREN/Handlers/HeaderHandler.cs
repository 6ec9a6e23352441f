/*
 * Checks that the first and fourth bytes match and the second and third match, the repeated start
 * and length bytes, without testing for the value 0x68 itself.
 */
using System;
using System.Linq;

namespace IxvoNix.Connect.Protocols.TALMEREN.Handlers
{
    public class HeaderHandler : FrameHandler
    {
        public override void Handle(byte[] data)
        {
            if (data[0] == data[3] && data[1] == data[2])
            {
                next?.Handle(data);
            }
            else
            {
                throw new TALMERENException($"{BitConverter.ToString(data)} Header data corrupted: {BitConverter.ToString(data.Take(4).ToArray())}");
            }
        }
    }
}
