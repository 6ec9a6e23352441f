/*
 * Turns a device error reply into a TALMERENException carrying the error code, and passes every
 * other frame on. Byte 11 selects the message; a 14-byte frame whose byte 11 is 0xE3 throws
 * "Specified Module does not exist" with code 0xE3.
 */
using System;
using System.Linq;

namespace IxvoNix.Connect.Protocols.TALMEREN.Handlers
{
    public class TALMERENErrorHandler : FrameHandler
    {
        public override void Handle(byte[] data)
        {
            // A reply counts as a device error only when every payload byte after the 11th is in
            // 0xE0 to 0xE4. A reply with no such byte is passed on.
            if (data.Length > 13 && data.Skip(11).Take(data.Length - 13).All(x => x >= 0xE0 && x <= 0xE4))
            {
                // The all-match test above leaves byte 11 as one of the five listed values, so a
                // frame that enters here never reaches the next handler.
                switch (data[11])
                {
                    case 0xE0:
                        throw new TALMERENException($"{BitConverter.ToString(data)} Connectivity Error: E0 - Declared value was not found", 0xE0);

                    case 0xE1:
                        throw new TALMERENException($"{BitConverter.ToString(data)} Connectivity Error: E1 - Internal communication timeout", 0xE1);

                    case 0xE2:
                        throw new TALMERENException($"{BitConverter.ToString(data)} Connectivity Error: E2 - Internal communication error (SPI)", 0xE2);

                    case 0xE3:
                        throw new TALMERENException($"{BitConverter.ToString(data)} Connectivity Error: E3 - Specified Module does not exist", 0xE3);

                    case 0xE4:
                        throw new TALMERENException($"{BitConverter.ToString(data)} Connectivity Error: E4 - Internal communication error (UART)", 0xE4);

                    default:
                        break;
                }
            }
            else
            {
                next?.Handle(data);
            }
        }
    }
}
