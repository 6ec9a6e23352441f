/*
 * Wraps outgoing TALMEREN data as 68 L L 68, payload, checksum, 16, and reads incoming frames byte
 * by byte from a connection medium. Incoming frames are validated by the frame handler chain and
 * by an optional request/response matcher. ParseOut builds the frame, runs the chain on it, then
 * writes it. ParseIn resets the shared receive buffer, scans for a start byte and returns the
 * payload without its framing; failures inside its read loop become a Result with a response type.
 * ParseExchange runs a write and then a read, and merges their log texts. The buffer and its index
 * are instance fields, so calls on one instance must not overlap.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Mediums;
using IxvoNix.Connect.Models;
using IxvoNix.Connect.Protocols.TALMERENProtocol.Handlers;

namespace IxvoNix.Connect.Protocols.TALMERENProtocol
{
    /// <summary>
    ///     Class TALMERENProtocol.
    /// </summary>
    /// <seealso cref="IxvoNix.Connect.Protocols.IProtocol" />
    public class TALMERENProtocol : IProtocol
    {
        /// <summary>
        /// Holds one frame: 4 leading bytes, up to 250 payload bytes and 2 trailing bytes fill it
        /// exactly.
        /// </summary>
        private const int                       BUFFER_LENGTH        = 256; //bytes
        private const int                       PRECEEDING_CHARS_COUNT = 4; //bytes
        private const int                       FOLLOWING_CHARS_COUNT = 2; //bytes
        /// <summary>
        /// Default milliseconds per timeout unit; ParseIn multiplies it by the caller's multiplier,
        /// so a multiplier of 5 gives a 200 ms read timeout.
        /// </summary>
        public const int                    TIMEOUT_BASE_VALUE   = 40;  //ms
        private readonly byte[]             _buffer         = new byte[BUFFER_LENGTH];
        private readonly TALMERENFrameHandlerChain  ProtocolHandler;
        private          int                _bufferIndex;
        private          int                _timeoutBase = TIMEOUT_BASE_VALUE;
        string TIMESTAMP_FORMAT = "HH:mm:ss.fff";

        /// <summary>
        ///     Initializes a new instance of the <see cref="TALMERENProtocol" /> class.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        public TALMERENProtocol(int timeout)
        {
            ProtocolHandler = new TALMERENFrameHandlerChain();
            // A zero or negative timeout keeps the 40 ms default; any positive value replaces it
            // as the per-unit base.
            _timeoutBase = timeout > 0 ? timeout : _timeoutBase;
        }


        /// <summary>
        ///     Parses the in.
        /// </summary>
        /// <param name="medium">The medium.</param>
        /// <param name="timeoutMultiplier">The timeout multiplier.</param>
        /// <param name="handler">The handler.</param>
        /// <returns>Result.</returns>
        public Result ParseIn(IConnectionMedium medium, int timeoutMultiplier, IValidResponseHandler handler = null)
        {
            // A medium that is not viable or not connected returns ERROR_DROP before the timeout
            // or the buffer are touched.
            if (!medium.Viable || !medium.Connected)
                return new Result() { Success = false, ResponseType = RESPONSE_TYPE.ERROR_DROP };

            // ensure valid medium timeout value for processing
            var timeout = timeoutMultiplier * _timeoutBase;
            // For multiplier 3 and the default base, the medium is given 120 ms.
            medium.ReadTimeout = timeout;

            // Resetting the index and clearing the buffer keeps bytes from an earlier frame out of
            // this one.
            _bufferIndex = 0;
            Array.Clear(_buffer, 0, _buffer.Length);

            var success = false;

            // Bytes other than 0x68 fall through, so the loop skips them until a start byte
            // arrives, a read fails, or a header or end-byte check breaks out. A break yields the
            // ERROR_RETRY result after the loop.
            while (!success)
            {
                try
                {
                    var currentValue = medium.ReadByte();

                    // A negative value means end of stream; turning it into TimeoutException
                    // reports it as NO_RESPONSE through the catch below.
                    if (currentValue < 0) throw new TimeoutException();

                    // 104 is 0x68, the start byte BuildFrame writes at index 0 and index 3.
                    if (currentValue == 104)
                    {
                        _buffer[_bufferIndex++] = 104;
                        // These reads skip the negative check, so an end of stream here is stored
                        // as 0xFF rather than thrown.
                        _buffer[_bufferIndex++] = (byte)medium.ReadByte();
                        _buffer[_bufferIndex++] = (byte)medium.ReadByte();
                        _buffer[_bufferIndex++] = (byte)medium.ReadByte();

                        // Index 1 holds the declared payload length; it is captured now but used
                        // only if the header checks pass.
                        var messageLength = _buffer[_bufferIndex - 3];

                        var lenEquals = _buffer[_bufferIndex - 3] == _buffer[_bufferIndex - 2];
                        // Both length bytes must agree and the fourth byte must repeat the start
                        // byte, as in 68 06 06 68.
                        var sepEquals = _buffer[_bufferIndex - 4] == _buffer[_bufferIndex - 1];

                        //check if second 0X68 present once more, like in VALID message
                        if (!lenEquals || !sepEquals)
                            break;

                        //odczyt payloadu
                        for (var i = 0; i < messageLength; i++)
                            _buffer[_bufferIndex++] = (byte)medium.ReadByte();

                        //checksum, last 0x06
                        _buffer[_bufferIndex++] = (byte)medium.ReadByte();
                        // The checksum and end byte follow the payload, so a complete frame is the
                        // declared length plus six bytes.
                        _buffer[_bufferIndex++] = (byte)medium.ReadByte();

                        //check if message ends with 0X16
                        if (_buffer[_bufferIndex - 1] != 0x16)
                            break;

                        // combined is the whole frame as received; it is used for validation and
                        // for the log text.
                        var combined = new byte[_bufferIndex];
                        Array.Copy(_buffer, 0, combined, 0, combined.Length);

                        // payload drops the four leading and two trailing bytes: with a declared
                        // length of 6 and 12 bytes read, it holds bytes 4 to 9.
                        var payload = new byte[_bufferIndex - PRECEEDING_CHARS_COUNT - FOLLOWING_CHARS_COUNT];
                        Array.Copy(_buffer, 4, payload, 0, payload.Length);

                        // Validation throws TALMERENException on a bad header, end byte, checksum or
                        // device error code, which is caught below.
                        ProtocolHandler.Handle(combined);

                        // The matcher runs only after the chain has passed. A
                        // TALMERENValidResponseHandler mismatch is thrown with code 0 and is
                        // returned as ERROR_RETRY by the catch below.
                        handler?.Handle(combined);

                        var rxTime = DateTime.Now.ToString(TIMESTAMP_FORMAT);

                        return new Result()
                        {
                            Success = true,
                            ResponseType = RESPONSE_TYPE.RESPONSE_VALID,
                            Frame = payload,
                            Input = $"RX {rxTime}: {BitConverter.ToString(combined)}"
                        };
                    }
                }
                //obsługa otrzymanego kodu błędu protokołu TALMEREN
                catch (TALMERENException cEx)
                {
                    // Only device code 0xE0 becomes NO_RESPONSE. Checksum failures (0xCC), other
                    // device codes and code-0 errors such as header or end-byte faults become
                    // ERROR_RETRY.
                    var rType = cEx.Code == 0xE0 ? RESPONSE_TYPE.NO_RESPONSE : RESPONSE_TYPE.ERROR_RETRY;

                    return new Result() { Success = false, ResponseType = rType, Input = $"ER {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: {cEx.Message}" };
                }
                catch (IOException cEx)
                {
                    // handle timouting but still open port for the next tries

                    if (cEx.InnerException is Win32Exception w && w.ErrorCode == 10060) // read time out 
                    {
                        // Win32 error 10060 is the socket timeout code; it is reported with the
                        // configured timeout instead of the raw exception message.
                        return new Result() { Success = false, ResponseType = RESPONSE_TYPE.NO_RESPONSE, Input = $"ER {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: Timeout occured, did not receive data, timeout value  = {timeout} ms" };
                    }

                    // Other I/O failures are still NO_RESPONSE but keep the exception's message.
                    return new Result() { Success = false, ResponseType = RESPONSE_TYPE.NO_RESPONSE, Input = $"ER {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: {cEx.Message}" };
                }
                catch (TimeoutException)
                {
                    return new Result() { Success = false, ResponseType = RESPONSE_TYPE.NO_RESPONSE, Input = $"ER {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: Timeout occured, did not receive data, timeout value  = {timeout} ms" };
                }
                catch (Exception ogEx)
                {
                    // Any other exception raised while reading or validating is reported as
                    // NO_RESPONSE with its message, so the read loop itself does not throw.
                    return new Result() { Success = false, ResponseType = RESPONSE_TYPE.NO_RESPONSE, Input = $"ER {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: {ogEx.Message}" };
                }
            }

            // if valid response was not received:
            return new Result() { Success = false, ResponseType = RESPONSE_TYPE.ERROR_RETRY, Input = $"RX {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: NO VALID RESPONSE" };
        }

        /// <summary>
        ///     Parses out.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="medium">The medium.</param>
        /// <returns>Result.</returns>
        public Result ParseOut(byte[] data, IConnectionMedium medium)
        {
            // BuildFrame adds the 68 L L 68 header, the checksum and the 16 end byte around the
            // caller's data.
            var parsed = BuildFrame(data);

            // Runs the receive-side chain on the outgoing frame; a TALMERENException from it
            // reaches the caller before anything is written, since ParseOut has no catch.
            ProtocolHandler.Handle(parsed);

            // Short-circuiting skips Write when the medium is unusable; Success is false both then
            // and when Write returns false.
            var wrote = medium.Viable && medium.Connected && medium.Write(parsed);

            return new Result()
            {
                Success = wrote,
                Output = wrote ? $"TX {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: {BitConverter.ToString(parsed)}" : $"ER {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: Connection state invalid, could not write out"
            };
        }

        /// <summary>
        /// Parses the exchange.
        /// </summary>
        /// <param name="medium">The medium.</param>
        /// <param name="data">The data.</param>
        /// <param name="timeoutMultiplier">The timeout multiplier.</param>
        /// <returns>Result.</returns>
        public Result ParseExchange(IConnectionMedium medium, byte[] data, int timeoutMultiplier)
        {
            //zapis
            var outResult = ParseOut(data, medium);

            // The read is attempted only after a successful write, and it runs without a response
            // matcher.
            if (outResult.Success)
            {
                //odczyt
                var inResult = ParseIn(medium, timeoutMultiplier);

                //pokaż to co wysłaliśmy
                inResult.Output = outResult.Output;

                // The returned result carries the TX text in Output alongside its own RX or ER
                // text in Input.
                return inResult;
            }
            else
            {
                return outResult;
            }
        }

        /// <summary>
        /// Builds the frame.
        /// </summary>
        /// <param name="raw">The raw.</param>
        private byte[] BuildFrame(byte[] raw)
        {
            // Six framing bytes surround the data: 68, the length twice and 68 before it, then the
            // checksum and 16 after it. The length bytes hold raw.Length modulo 256.
            var built = new byte[raw.Length + 6];

            built[0] = 0x68;

            built[1] = (byte)raw.Length;
            built[2] = (byte)raw.Length;

            built[3] = 0x68;

            var checksum = (byte)0;

            for (var i = 0; i < raw.Length; i++)
            {
                built[4 + i] = raw[i];
                // The checksum is the byte sum of the data alone, wrapping modulo 256: for data 10
                // 20 F0 it is 0x20.
                checksum += raw[i];
            }

            built[built.Length - 2] = checksum;
            built[built.Length - 1] = 0x16;

            return built;
        }
    }
}
