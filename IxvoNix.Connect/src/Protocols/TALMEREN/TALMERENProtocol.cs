/*
 * Carries TALMEREN requests and replies over a connection medium. Exchange wraps a request body as
 * 68, length, length, 68, body, checksum, 16, checks it with the same chain used for replies and
 * writes it, then reads until a complete reply frame arrives, checks it and confirms it echoes the
 * request's first six bytes. Only the reply body is returned. Each accepted reply adds one to
 * Count, and every failure caught while reading adds one to Faults, is logged and gives null.
 */
using IxvoNix.Connect.Protocols.TALMEREN.Handlers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;

namespace IxvoNix.Connect.Protocols.TALMEREN
{
    internal class TALMERENProtocol : IProtocol
    {
        private TALMERENFrameHandlerChain ProtocolHandler;
        public uint Faults { get => faults; set => faults = value; }
        public uint Count { get => count; set => count = value; }

        private readonly int TimeoutValue = 50;
        private uint faults;
        private uint count;

        public TALMERENProtocol()
        {
            ProtocolHandler = new TALMERENFrameHandlerChain();
        }

        private byte[] BuildFrame(byte[] raw)
        {
            var frame = new List<byte>()
            {
                0x68,
                (byte)raw.Length,
                (byte)raw.Length,
                0x68
            };
            // The checksum is the byte sum of the body modulo 256; body 01 02 03 gives 68 03 03 68
            // 01 02 03 06 16. A body over 255 bytes gets a truncated length byte.
            byte checksum = 0x00;
            foreach (var z in raw)
            {
                frame.Add(z);
                checksum += z;
            }
            frame.Add(checksum);
            frame.Add(0x16);
            return frame.ToArray();
        }

        public byte[] ParseIn(IConnectionMedium medium, REQUESTTYPE requestType, ValidResponseHandler ResponseHandler)
        {
            Stream stream;
            try
            {
                stream = medium.GetStream();
            }
            catch (InvalidOperationException) { return null; }

            // The reply timeout scales with the request type: 50 ms for READ, 100 for READ_VIRT
            // and 250 for WRITE.
            stream.ReadTimeout = (int)requestType * TimeoutValue;
            var idata = new List<byte>();
            var result = new List<byte>();
            bool frameReceived = false;

            while (!frameReceived)
            {
                try
                {
                    var first = stream.ReadByte();
                    if (first == -1)
                    {
                        throw new IOException("End of stream reached");
                    }
                    // Bytes other than 0x68 are skipped while hunting for a frame start, and each
                    // new 0x68 discards anything gathered from an earlier partial frame.
                    if (first == 0x68)
                    {
                        idata.Clear();
                        result.Clear();
                        idata.Add(0x68);

                        int lenFirst = stream.ReadByte();

                        // The two length bytes are read in order and must match; on a mismatch, a
                        // wrong second start byte or a wrong end byte, the bytes already consumed
                        // are dropped and the hunt for 0x68 resumes.
                        if (lenFirst == stream.ReadByte() && lenFirst != -1)
                        {
                            idata.Add((byte)lenFirst);
                            idata.Add((byte)lenFirst);

                            if (stream.ReadByte() == 0x68)
                            {
                                idata.Add(0x68);
                                for (int i = 0; i < lenFirst; i++)
                                {
                                    var inByte = (byte)stream.ReadByte();
                                    idata.Add(inByte);
                                    result.Add(inByte);
                                }
                                var checksum = stream.ReadByte();
                                if (checksum != -1)
                                {
                                    idata.Add((byte)checksum);
                                    if (stream.ReadByte() == 0x16)
                                    {
                                        idata.Add(0x16);
                                        var frame = idata.ToArray();
                                        // The checking chain runs before the request match, so a
                                        // device error frame throws a TALMERENException before the echo
                                        // check sees it.
                                        ProtocolHandler.Handle(frame);
                                        ResponseHandler.Handle(frame);
                                        LogOutput.Invoke(this, $"TALMEREN REC: {BitConverter.ToString(frame)}");
                                        Count++;
                                        // Only the body goes back, without the four header bytes,
                                        // checksum and end byte.
                                        return result.ToArray();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (TimeoutException)
                {
                    LogOutput.Invoke(this, "TALMEREN ERR: TimeoutException: Device did not respond");
                    Faults++;
                    return null;
                }
                catch (SocketException)
                {
                    LogOutput.Invoke(this, "TALMEREN ERR: SocketException: Ethernet malfunction");
                    Faults++;
                    return null;
                }
                catch (TALMERENException e)
                {
                    LogOutput.Invoke(this, $"TALMEREN ERR: TALMERENException: {e.Message}");
                    Faults++;
                    return null;
                }
                catch (IOException e)
                {
                    // An IOException, including the end of stream raised above, also disposes the
                    // medium, unlike the other failures.
                    LogOutput.Invoke(this, $"TALMEREN ERR: IOException: {e.Message}");
                    Faults++;
                    medium.Dispose();
                    return null;
                }
                catch (Exception e)
                {
                    LogOutput.Invoke(this, $"TALMEREN ERR: Unhandled exception {e.GetType().Name}");
                    Faults++;
                    return null;
                }
            }
            return null;
        }

        public byte[] Exchange(byte[] frameData, IConnectionMedium medium, REQUESTTYPE requestType = REQUESTTYPE.WRITE)
        {
            // A failed write returns null without reading, and an exception from the checks in
            // ParseOut reaches the caller unhandled.
            if (!ParseOut(frameData, medium))
            {
                return null;
            }
            // The expected echo is the first six request bytes: device type, device address, field
            // number, command type, command number and special byte, as laid out by
            // TALMERENFrameFactory.
            var handler = new ValidResponseHandler(frameData.Take(6));
            return ParseIn(medium, requestType, handler);
        }

        public bool ParseOut(byte[] data, IConnectionMedium medium)
        {
            var dframe = BuildFrame(data);
            LogOutput.Invoke(this, $"TALMEREN REQ: {BitConverter.ToString(dframe)}");
            // The outgoing frame passes the same checks as a reply, so a body of eight or more
            // bytes whose bytes from index 7 on all lie in 0xE0 to 0xE4 throws here before
            // anything is written.
            ProtocolHandler.Handle(dframe);
            return medium.Write(dframe);
        }

        public byte[] GetFrame(byte[] data, byte deviceType, byte deviceAddress, byte fieldNum, Enum commandType, byte commandNumber, byte special = 0)
        {
            return TALMERENFrameFactory.Create(data, deviceType, deviceAddress, fieldNum, commandType, commandNumber, special);
        }

        private event EventHandler<string> LogOutput = delegate { };
        public void Register(EventHandler<string> logger)
        {
            // A logger not yet registered replaces every current handler, the empty default
            // included; registering the same logger again changes nothing.
            var regs = LogOutput.GetInvocationList();
            if (!regs.Contains(logger))
            {
                foreach (var item in regs)
                {
                    LogOutput -= (EventHandler<string>)item;
                }
                LogOutput += logger;
            }
        }

        /// <summary>
        /// This overload always throws; replies are read only through the overload taking a
        /// ValidResponseHandler, which Exchange supplies.
        /// </summary>
        public byte[] ParseIn(IConnectionMedium medium, REQUESTTYPE requestT = REQUESTTYPE.WRITE)
        {
            throw new NotSupportedException();
        }
    }
}
