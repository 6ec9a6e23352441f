/*
 * Checks that a response answers a given request by comparing the request's first six bytes with
 * the six bytes after the four-byte preamble of the response. It throws TALMERENException, with
 * code 0, when they differ.
 */
using System;
using System.Collections;
using System.Linq;

namespace IxvoNix.Connect.Protocols.TALMERENProtocol.Handlers
{
	public class TALMERENValidResponseHandler : IValidResponseHandler
    {
		private readonly byte[] _requestData;

		private const int TALMEREN_PREAMBLE_LENGTH = 4;
        private const int TALMEREN_ADDRESSING_LENGTH = 6;

		public TALMERENValidResponseHandler(byte[] requestData)
        {
            _requestData = requestData ?? throw new ArgumentNullException(nameof(requestData));
        }

		public void Handle(byte[] responseData)
		{
			if (!CheckIfResponseIsValidAnswerForRequest(_requestData, responseData))
			{
				throw new TALMERENException($"Response was not valid answer for request. REQ: {BitConverter.ToString(_requestData)} RESP: {BitConverter.ToString(responseData)}");
			}
		}

        private bool CheckIfResponseIsValidAnswerForRequest(byte[] requestData, byte[] responseData)
        {
            // The request is read from index 0 and the response from index 4. A request shorter
            // than six bytes, or a response shorter than ten, makes the ArraySegment constructor
            // throw ArgumentException.
            var requestFrame = new ArraySegment<byte>(requestData, 0, TALMEREN_ADDRESSING_LENGTH);
            var responseFrame = new ArraySegment<byte>(responseData, TALMEREN_PREAMBLE_LENGTH, TALMEREN_ADDRESSING_LENGTH);

            // ArraySegment is not structural on its own, so both segments are copied to arrays,
            // which the comparer compares element by element.
            return StructuralComparisons.StructuralEqualityComparer.Equals(requestFrame.ToArray(), responseFrame.ToArray());
        }
    }
}
