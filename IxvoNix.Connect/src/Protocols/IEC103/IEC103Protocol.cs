/*
 * Implements IEC 103 framing over any IConnectionMedium: outgoing data gets a checksum and an end
 * byte, and incoming bytes are put together into one frame and validated. ParseOut builds and
 * validates the frame and writes it only if the medium is viable and connected. ParseIn scans for
 * a start byte, reads the rest of that frame according to its shape and runs it through the shared
 * handler chain. ParseExchange chains the two, reading only after a successful write. Failures
 * come back in the returned Result rather than as exceptions, except for exceptions raised while
 * building and validating an outgoing frame.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Mediums;
using IxvoNix.Connect.Models;
using IxvoNix.Connect.Protocols.IEC103.Handlers;

namespace IxvoNix.Connect.Protocols.IEC103
{
    /// <summary>
    /// Define IEC 60870-5-103 protocol, pass in some parameters to get IEC 103 frame.
    /// Timeout base defaults to 25ms.
    /// </summary>

    public class IEC103Protocol : IProtocol
    {
        #region Constants

        /// <summary>
        /// Milliseconds per unit of ParseIn's timeout multiplier.
        /// </summary>
        public const int TIMEOUT_BASE_VALUE = 25;
        private const string TIMESTAMP_FORMAT = "HH:mm:ss.fff";
        /// <summary>
        /// Socket error code for a timed-out operation, used to recognise receive timeouts wrapped
        /// in an IOException.
        /// </summary>
        private const int WSA_TIMED_OUT = 10060;

        #endregion

        #region Class members of instance/state

        /// <summary>
        /// One chain per protocol instance, used both for outgoing frames in ParseOut and for
        /// frames read in ParseIn.
        /// </summary>
        private readonly IEC103FrameHandlerChain ProtocolHandler;
        private          int                     _timeoutBase = TIMEOUT_BASE_VALUE;

        #endregion

        public IEC103Protocol(int timeout)
        {
            ProtocolHandler = new IEC103FrameHandlerChain();
            // Zero or a negative value keeps the 25 ms default; e.g. 40 gives a 40 ms base.
            _timeoutBase    = timeout > 0 ? timeout : _timeoutBase;
        }

        #region IProtocol implementation members

        /// <inheritdoc />
        public byte[] GetFrame(byte[] data, byte deviceType, byte deviceAddress,
                               byte       fieldNum, Enum commandType, byte commandNumber, byte special = 0)
        {
            // Only the data, device address, command type and command number reach the frame
            // factory; deviceType, fieldNum and special do not affect the result.
            return IEC103FrameFactory.Create(data, deviceAddress, commandType, commandNumber);
        }

        #region Parse In Related

        /// <inheritdoc />
        public Result ParseIn(IConnectionMedium medium, int timeoutMultiplier, IValidResponseHandler handler = null)
        {
            #region checks
            // A non-viable medium and an unconnected one both give ERROR_DROP without any read.
            if (!medium.Viable)
            {
                return new Result
                       {
                           Success      = false,
                           ResponseType = RESPONSE_TYPE.ERROR_DROP,
                       };
            }
            if (!medium.Connected)
            {
                return new Result
                       {
                           Success      = false,
                           ResponseType = RESPONSE_TYPE.ERROR_DROP,
                       };
            }
            #endregion

            // The timeout applies to each ReadByte call, e.g. multiplier 4 with the default base
            // gives 100 ms per byte, not per frame.
            int calculatedTimeout = timeoutMultiplier * _timeoutBase;
            medium.ReadTimeout = calculatedTimeout;
            List<byte> frame       = new List<byte>(32);
            List<byte> parsedFrame = new List<byte>(32);
            bool       isValid     = false;
            // Bytes that start no known frame are skipped, so the loop keeps reading until a start
            // byte, a timeout or an error ends it.
            while (!isValid)
            {
                try
                {
                    int currentByte = medium.ReadByte();

                    // A negative result means the medium had no byte and is handled like a
                    // timeout; only this first read is checked this way, and later bytes are cast
                    // directly and left to the handler chain.
                    if (currentByte < 0)
                        throw new TimeoutException();

                    if (currentByte == 0x68)
                    {
                        isValid = true;

                        //start character
                        frame.Add(0x68);

                        //A - length
                        int dataLength = medium.ReadByte();
                        // The length byte arrives twice; a mismatch throws and becomes a
                        // NO_RESPONSE result in the general catch.
                        int A          = medium.ReadByte();
                        if (dataLength != A)
                            throw new Exception("Invalid header");

                        // The frame keeps the first length byte twice and stores the next byte
                        // read as the fourth header byte, giving 4 header bytes, dataLength data
                        // bytes, a checksum and an end byte; e.g. a length of 3 gives 9 bytes.
                        frame.Add((byte)dataLength);
                        //B
                        frame.Add((byte)dataLength);
                        //C
                        frame.Add((byte)medium.ReadByte());

                        //DATA
                        for (int i = 0; i < dataLength; i++)
                        {
                            byte data = (byte)medium.ReadByte();
                            frame.Add(data);
                            parsedFrame.Add(data);
                        }
                        //checksum
                        frame.Add((byte)medium.ReadByte());
                        //end bit
                        frame.Add((byte)medium.ReadByte());

                        //parse frame
                        ProtocolHandler.Handle(frame.ToArray());

                        // Reached only if the checksum and end-byte handlers accepted the frame; a
                        // rejection throws and one of the catches below turns it into NO_RESPONSE.
                        return new Result
                               {
                                   Success      = true,
                                   ResponseType = RESPONSE_TYPE.RESPONSE_VALID,
                                   Frame        = frame.ToArray(),
                                   Input        = $"RX {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: {BitConverter.ToString(frame.ToArray())}",
                               };
                    }
                    if (currentByte == 0x10)
                    {
                        isValid = true;
                        frame.Add(0x10);
                        // A fixed frame is this start byte plus exactly four more bytes, validated
                        // by the same chain as variable frames.
                        for (int i = 0; i < 4; i++) //1 + 4-bajtni frame 
                        {
                            frame.Add((byte)medium.ReadByte());
                        }

                        ProtocolHandler.Handle(frame.ToArray());
                        return new Result
                               {
                                   Success      = true,
                                   ResponseType = RESPONSE_TYPE.RESPONSE_VALID,
                                   Frame        = frame.ToArray(),
                                   Input        = $"RX {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: {BitConverter.ToString(frame.ToArray())}",
                               };
                    }

                    // A lone 0xE5 byte is a complete reply by itself and skips the handler chain.
                    if (currentByte == 0xE5)
                    {
                        isValid = true;
                        frame.Add(0xE5);
                        return new Result
                               {
                                   Success      = true,
                                   ResponseType = RESPONSE_TYPE.RESPONSE_VALID,
                                   Frame        = frame.ToArray(),
                                   Input        = $"RX {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: {BitConverter.ToString(frame.ToArray())}",
                               };
                    }
                }
                catch (IOException ex)
                {
                    // On a TCP medium a receive timeout arrives as an IOException wrapping a
                    // SocketException, a Win32Exception subtype, so the WSA_TIMED_OUT code gets
                    // the same timeout message as a serial TimeoutException.
                    Win32Exception winEx = ex.InnerException as Win32Exception;
                    if (winEx != null && winEx.ErrorCode == WSA_TIMED_OUT)
                    {
                        return new Result
                               {
                                   Success      = false,
                                   ResponseType = RESPONSE_TYPE.NO_RESPONSE,
                                   Input = $"ER {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: Timeout occured," +
                                           $" did not receive data, timeout value  = {calculatedTimeout} ms",
                               };
                    }
                    // Other IO errors keep their own message but are still classed as NO_RESPONSE.
                    return new Result
                           {
                               Success      = false,
                               ResponseType = RESPONSE_TYPE.NO_RESPONSE,
                               Input =
                                   $"ER {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: {ex.Message}",
                           };
                }
                catch (TimeoutException)
                {
                    // Serial read timeouts and the negative first byte above end up here.
                    return new Result
                           {
                               Success      = false,
                               ResponseType = RESPONSE_TYPE.NO_RESPONSE,
                               Input = $"ER {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: Timeout occured," +
                                       $" did not receive data, timeout value  = {calculatedTimeout} ms",
                           };
                }
                catch (Exception ex)
                {
                    // Covers header mismatches and handler chain rejections; since these also map
                    // to NO_RESPONSE, ResponseType alone does not tell a bad frame from silence.
                    return new Result
                           {
                               Success      = false,
                               ResponseType = RESPONSE_TYPE.NO_RESPONSE,
                               Input        = $"ER {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: {ex.Message}",
                           };
                }
            }
            return new Result
                   {
                       Success      = false,
                       ResponseType = RESPONSE_TYPE.ERROR_RETRY,
                       Input        = $"RX {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: NO VALID RESPONSE",
                   };
        }

        #endregion

        #region Parse Out Related

        /// <inheritdoc />
        public Result ParseOut(byte[] data, IConnectionMedium medium)
        {
            // BuildFrame adds the checksum and end byte and the chain then checks the result; an
            // exception from either is not caught here.
            var currentRequest = BuildFrame(data);
            ProtocolHandler.Handle(currentRequest);
            // Short-circuits, so nothing is written to a non-viable or unconnected medium, and
            // Output then carries the error text.
            bool writeSuccess = medium.Viable && medium.Connected && medium.Write(currentRequest);
            return new Result
                   {
                       Success = writeSuccess,
                       Output = writeSuccess
                                    ? $"TX {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: {BitConverter.ToString(currentRequest)}"
                                    : $"ER {DateTime.Now.ToString(TIMESTAMP_FORMAT)}: Connection state invalid, could not write out",
                   };
        }

        /// <inheritdoc />
        public Result ParseExchange(IConnectionMedium medium, byte[] data, int timeoutMultiplier)
        {
            Result writeResult = ParseOut(data, medium);
            if (writeResult.Success)
            {
                Result parseInResult = ParseIn(medium, timeoutMultiplier);
                // The read result takes the write's TX line as its Output, so one Result records
                // both directions.
                parseInResult.Output = writeResult.Output;
                return parseInResult;
            }
            // After a failed write no read is attempted.
            return writeResult;
        }

        #endregion

        #endregion

        #region Class members

        #region Private members

        /// <summary>
        /// Build whole IEC 103 request from raw frame data, appending checksum and end character.
        /// </summary>
        /// <param name="raw">raw frame data without checksum and end character</param>
        /// <returns>a byte array of actual IEC 103 request</returns>
        private byte[] BuildFrame(byte[] raw)
        {
            List<byte> frame = new List<byte>();
            byte       checkSum;
            // Raw data longer than five bytes is treated as a variable frame whose four header
            // bytes are left out of the sum; otherwise only the first byte is left out. The byte
            // sum wraps, e.g. 0xF0 + 0x20 gives 0x10.
            if (raw.Length > 5) //RAW length is larger than 5 for variable length frames (longer then single, fixed one)
            {
                frame.AddRange(raw.Take(4));
                checkSum = 0;
                foreach (byte var in raw.Skip(4))
                {
                    frame.Add(var);
                    checkSum += var;
                }
            }
            else
            {
                frame.AddRange(raw.Take(1));
                checkSum = 0;
                foreach (byte data in raw.Skip(1))
                {
                    frame.Add(data);
                    checkSum += data;
                }
            }

            // Example: raw 10 40 01 sums 0x40 + 0x01 and yields 10 40 01 41 16.
            frame.Add(checkSum);
            frame.Add(0x16);
            return frame.ToArray();
        }
        #endregion

        #endregion
    }
}
