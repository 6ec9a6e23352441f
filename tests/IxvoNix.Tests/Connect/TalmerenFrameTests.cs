/*
 * Checks how DirectConnection judges TALMEREN replies over TCP. Each test starts a loopback
 * listener whose peer task reads the request once and writes back a fixed reply. Frame builds that
 * reply around the same addressing the request uses. The Result then shows whether the reply was
 * taken as valid, retried for a bad checksum, or treated as no response for an E0 error.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Models;
using IxvoNix.Connect.Protocols.TALMERENProtocol;
using IxvoNix.Connect.Server;
using Xunit;

namespace IxvoNix.Tests.Connect
{
    /// <summary>
    /// TALMEREN frames over TCP through DirectConnection, answered by a loopback peer with a given
    /// reply.
    /// </summary>
    public class TalmerenFrameTests
    {
        /// <summary>
        /// The six bytes each reply payload starts with. They repeat the values given to
        /// TALMERENFrameFactory.Create in ExchangeWithPeerReplying.
        /// </summary>
        private static readonly byte[] Addressing = { 0x20, 0x01, 0x00, (byte)QUESTION_TYPE.PROGRAM_VER, 0x00, 0x00 };

        /// <summary>
        /// Wraps a payload as 0x68, the length twice, 0x68, the payload, a checksum and 0x16. The
        /// checksum is the payload's byte sum kept to its low eight bits, and checksumError is
        /// added to spoil it on purpose. The length is cast to byte, so payloads must stay under
        /// 256 bytes.
        /// </summary>
        private static byte[] Frame(byte[] payload, int checksumError = 0)
        {
            var checksum = (byte)(payload.Sum(x => x) + checksumError);
            return new byte[] { 0x68, (byte)payload.Length, (byte)payload.Length, 0x68 }.Concat(payload).Concat(new byte[] { checksum, 0x16 }).ToArray();
        }

        private static async Task<Result> ExchangeWithPeerReplying(byte[] reply)
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint when
            // the connection is opened.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var peer = Task.Run(async () =>
            {
                var client = await listener.AcceptTcpClientAsync();
                var stream = client.GetStream();
                // The peer waits for the request before it answers. A single read of up to 64
                // bytes is taken as the whole request.
                await stream.ReadAsync(new byte[64], 0, 64);
                await stream.WriteAsync(reply, 0, reply.Length);
                // The client is returned rather than disposed, so the socket stays open until the
                // exchange has read the reply.
                return client;
            });

            var connection = new DirectConnection();
            Assert.True(await connection.OpenAsync(new ConnectionRequest
            {
                Medium = MEDIUM_TYPE.ETHERNET,
                Protocol = PROTOCOL_TYPE.TALMEREN,
                Address = "127.0.0.1",
                Port = ((IPEndPoint)listener.LocalEndpoint).Port,
                Timeout = 100
            }));
            var request = TALMERENFrameFactory.Create(null, 0x20, 0x01, 0x00, QUESTION_TYPE.PROGRAM_VER, 0x00);
            var result = await connection.ExchangeAsync(request, 5);

            (await peer).Dispose();
            listener.Stop();
            return result;
        }

        [Fact]
        public async Task ValidReplyGivesItsPayload()
        {
            var payload = Addressing.Concat(new byte[] { 0x14, 0x18, 0x05 }).ToArray();

            var result = await ExchangeWithPeerReplying(Frame(payload));

            Assert.True(result.Success);
            Assert.Equal(RESPONSE_TYPE.RESPONSE_VALID, result.ResponseType);
            Assert.Equal(payload, result.Frame);
        }

        [Fact]
        public async Task OneByteReplyWithAnErrorCodeLikeChecksumGivesItsPayload()
        {
            // One data byte, and the checksum (0x24 + 0xBD = 0xE1) stands where an error code would.
            var payload = Addressing.Concat(new byte[] { 0xBD }).ToArray();

            var result = await ExchangeWithPeerReplying(Frame(payload));

            Assert.True(result.Success);
            Assert.Equal(payload, result.Frame);
        }

        [Fact]
        public async Task BadChecksumIsRetried()
        {
            // checksumError 1 makes the checksum byte one more than the sum, so the checksum is
            // the only thing wrong in the frame.
            var result = await ExchangeWithPeerReplying(Frame(Addressing.Concat(new byte[] { 0x14, 0x18, 0x05 }).ToArray(), checksumError: 1));

            Assert.False(result.Success);
            Assert.Equal(RESPONSE_TYPE.ERROR_RETRY, result.ResponseType);
            Assert.Contains("checksum", result.Input);
        }

        [Fact]
        public async Task ValueNotFoundErrorIsNoResponse()
        {
            // The data ends in 0x00, 0xE0, 0xE0. The connection treats this as an E0 error that is
            // not retried, and names E0 in Input.
            var result = await ExchangeWithPeerReplying(Frame(Addressing.Concat(new byte[] { 0x00, 0xE0, 0xE0 }).ToArray()));

            Assert.False(result.Success);
            Assert.Equal(RESPONSE_TYPE.NO_RESPONSE, result.ResponseType);
            Assert.Contains("E0", result.Input);
        }
    }
}
