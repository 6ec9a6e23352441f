/*
 * Checks that a response answers the request it follows by comparing leading bytes of the two
 * frames. On a mismatch it throws a ModbusException with the retry flag set and code 143. RTU
 * frames are compared on bytes 0 and 1, and TCP frames on bytes 0, 1 and 6.
 */
using IxvoNix.Connect.Enums;
using System;

namespace IxvoNix.Connect.Protocols.ModbusProtocol.Handlers
{
    public class ModbusValidResponseHandler : IValidResponseHandler
    {
        private readonly MODBUS_TYPE _type;
        private readonly byte[] _requestData;

        public ModbusValidResponseHandler(byte[] requestData, MODBUS_TYPE type)
        {
            _type = type;
            // A null request fails here at construction, so Handle always has a request to compare
            // against.
            _requestData = requestData ?? throw new ArgumentNullException(nameof(requestData));
        }

        public void Handle(byte[] responseData)
        {
            if (!CheckIfResponseIsValidAnswerForSpecifiedRequest(_requestData, responseData))
            {
                // Both protocol classes test for code 143 and, when they see it, wait 100 ms and
                // clear the medium.
                throw new ModbusException("Response was not valid request answer. REQ: " + BitConverter.ToString(_requestData)
                                          + " RESP: " + BitConverter.ToString((responseData)), true, 143);
            }
        }

        private bool CheckIfResponseIsValidAnswerForSpecifiedRequest(byte[] requestData, byte[] responseData)
        {
            switch (_type)
            {
                case MODBUS_TYPE.TCP:
                    return CompareTcpFramesPreambles(requestData, responseData);
                default:
                    return CompareRtuFramesPreambles(requestData, responseData);
            }
        }

        private bool CompareRtuFramesPreambles(byte[] requestData, byte[] responseData)
        {
            return requestData[0] == responseData[0]
                   && requestData[1] == responseData[1];
        }

        /// <summary>
        /// Frames from ModbusTcpProtocol.BuildFrame carry the transaction counter in bytes 0–1 and
        /// the device address in byte 6. A reply to an earlier request therefore fails the match. A
        /// response shorter than 7 bytes throws IndexOutOfRangeException.
        /// </summary>
        private bool CompareTcpFramesPreambles(byte[] requestData, byte[] responseData)
        {
            return requestData[0] == responseData[0]
                   && requestData[1] == responseData[1]
                   && requestData[6] == responseData[6]
                   && requestData[6] == responseData[6];
        }
    }
}
