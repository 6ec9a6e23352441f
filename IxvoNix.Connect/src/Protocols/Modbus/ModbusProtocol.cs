/*
 * Sends Modbus requests over a connection medium and reads the replies. A request body is wrapped
 * as five zero bytes, a length byte and the body, checked by the same chain used for replies, and
 * written. A reply is read up to its length byte, checked by that chain and, within the
 * three-argument Exchange, by an address and function match, then padded back to five leading
 * zeros; failures while reading give null, logged once the stream was obtained.
 */
using IxvoNix.Connect.Protocols.Modbus.Handlers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IxvoNix.Connect.Protocols.Modbus
{
    public class ModbusProtocol : IProtocol
    {
        public static readonly int PAGE_LENGTH = 16;
        private ModbusFrameHandlerChain ProtocolHandler;
        private ModbusValidResponseHandler ResponseHandler;
        public uint Faults { get => faults; set => faults = value; }
        public uint Count { get => count; set => count = value; }

        private readonly int TimeoutValue = 50;
        private uint faults;
        private uint count;

        public ModbusProtocol()
        {
            ProtocolHandler = new ModbusFrameHandlerChain();
        }

        public byte[] Exchange(IConnectionMedium medium, byte[] raw)
        {
            ParseOut(raw, medium);
            var resp = ParseIn(medium, REQUESTTYPE.WRITE);
            if (resp == null) return null;
            // Skipping nine bytes drops the five zeros, the length byte, the address, the function
            // code and the byte count, leaving the register data.
            resp = resp.Skip(9).ToArray();
            return resp;
        }

        public byte[] ParseIn(IConnectionMedium medium, REQUESTTYPE requestType)
        {
            Stream stream;
            try
            {
                stream = medium.GetStream();
            }
            catch (InvalidOperationException) { return null; }

            // ReadTimeout is the request type value times 50 ms: 50 for READ, 100 for READ_VIRT
            // and 250 for WRITE.
            stream.ReadTimeout = (int)requestType * TimeoutValue;

            List<byte> frame = new List<byte>();
            int length = 0;
            int data_length = 0;
            try
            {
                while (length == 0)
                {
                    length = stream.ReadByte();
                    frame.Add((byte)length);
                }
                data_length = frame.LastOrDefault();
                if (data_length > 0)
                {
                    for (int i = 0; i < data_length; i++)
                    {
                        int value = stream.ReadByte();
                        if (value < 0)
                        {
                            throw new ModbusException("End of stream");
                        }
                        frame.Add((byte)value);
                    }
                }
                else
                {
                    throw new ModbusException("Data lenght == 0");
                }

                ProtocolHandler.Handle(frame.ToArray());
                ResponseHandler?.Handle(frame.ToArray());
            }
            catch (Exception e)
            {
                LogOutput.Invoke(this, $"MODBUS ERR: {e.Message}");
                return null;
            }

            // The header check accepts as few as three leading zeros, so the front is refilled to
            // five; 00 00 00 03 01 03 02 is returned as 00 00 00 00 00 03 01 03 02.
            while (!frame.Take(5).All(x => x == 0x00))
            {
                frame.Insert(0, 0x00);
            }
            
            var data = frame.ToArray();
            LogOutput.Invoke(this, $"MODBUS REC: {BitConverter.ToString(data)}");
            return data;
        }

        public bool ParseOut(byte[] data, IConnectionMedium medium)
        {
            var dframe = BuildFrame(data);

            LogOutput.Invoke(this, $"MODBUS REQ: {BitConverter.ToString(dframe)}");

            // The outgoing frame goes through the reply checks too, and any ModbusException, such
            // as for a body over 255 bytes whose length byte no longer matches, reaches the caller
            // unhandled.
            ProtocolHandler.Handle(dframe);
            return medium.Write(dframe);
        }

        public byte[] GetFrame(byte[] data, byte deviceType, byte deviceAddress, byte fieldNum, Enum commandType, byte commandNumber, byte special = 0)
        {
            // Only the device address and command type are forwarded, so questions other than
            // SERIAL become a read of zero registers at address 0.
            return ModbusFrameFactory.Create(data, deviceAddress, (QUESTIONTYPE)commandType);
        }

        private byte[] BuildFrame(byte[] raw)
        {
            List<byte> frame = new List<byte>();

            for (int i = 0; i < 5; i++)
            {
                frame.Add(0x00);
            }
            frame.Add((byte)raw.Length);
            frame.AddRange(raw); //DATA
            return frame.ToArray();
        }

        public byte[] Exchange(byte[] frameData, IConnectionMedium medium, REQUESTTYPE requestType)
        {
            ParseOut(frameData, medium);
            // The expected address and function pair sits in an instance field only for this call
            // and is cleared afterwards; ParseIn applies it after the chain checks.
            ResponseHandler = new ModbusValidResponseHandler(frameData.Take(2));
            var data = ParseIn(medium, requestType);
            ResponseHandler = null;
            return data;
        }

        public event EventHandler<string> LogOutput = delegate { };

        public void Register(EventHandler<string> logger)
        {
            // A logger not yet registered replaces every current handler, the empty default
            // included, so one logger receives output at a time; registering the same logger again
            // changes nothing.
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
    }
}
