/*
 * Runs Modbus TCP over an IEthernetMedium. BuildFrame puts a header in front of each PDU, holding
 * an incrementing transaction counter and a length. ParseIn takes one socket Receive into the
 * shared buffer, runs the same checks as RTU, and returns the reply with its first five bytes
 * dropped. Socket timeouts are counted across calls, and a count past the limit closes and reopens
 * the medium.
 */
using System;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Mediums;
using IxvoNix.Connect.Models;
using IxvoNix.Connect.Protocols.ModbusProtocol.Handlers;

namespace IxvoNix.Connect.Protocols.ModbusProtocol
{
    public class ModbusTcpProtocol : ModbusProtocol
    {
        public ModbusTcpProtocol(int timeout) : base(timeout)
        {
            _protocolHandler = new ModbusFrameHandlerChain(MODBUS_TYPE.TCP);
        }

        public override Result ParseIn(IConnectionMedium medium, int timeoutMultiplier, IValidResponseHandler handler = null)
        {
            // This throws outside the try, so a wrong medium type reaches the caller as an
            // exception and not as a Result.
            if (!(medium is IEthernetMedium ethernetMedium))
                throw new ArgumentException("Medium has to be ethernet type to be used with ModbusTcp.");

            var timeout = timeoutMultiplier * _timeoutBase;

            Array.Clear(_buffer, 0, _buffer.Length);

            _bufferIndex = 0;

            try
            {
                medium.ReadTimeout = timeout;

                // A single Receive is taken as the whole reply, at most 512 bytes. If it returns
                // 0, new byte[-5] throws, and the general catch reports NO_RESPONSE.
                _bufferIndex = ethernetMedium.Client.Client.Receive(_buffer);

                var data = new byte[_bufferIndex];
                Array.Copy(_buffer, 0, data, 0, data.Length);
                // The dropped bytes are the transaction id, the protocol id and the high length
                // byte. Frame then begins with the low length byte, unit id, function and byte
                // count, so the payload starts at index 4 as in RTU.
                var dataToResolve = new byte[_bufferIndex - 5];
                Array.Copy(_buffer, 5, dataToResolve, 0, dataToResolve.Length);

                _protocolHandler.Handle(data);

                if (handler != null)
                {
                    handler.Handle(data);
                }

                var result = new Result
                {
                    Success = true,
                    ResponseType = RESPONSE_TYPE.RESPONSE_VALID,
                    Frame = dataToResolve,
                    Input = "MODBUS RES: " + BitConverter.ToString(_buffer, 0, _bufferIndex)
                };

                return result;
            }
            catch (ModbusException mde)
            {
                var type = ResolveResponseType(mde.Retry, mde.Code);

                if (mde.Code == 143)
                {
                    Task.Delay(100).Wait();
                    medium.Clear();
                }

                var result = new Result
                {
                    Success = false,
                    ResponseType = type,
                    Input = "MODBUS ERR: " + mde.Message
                };

                return result;
            }
            catch (System.Net.Sockets.SocketException sex) when (sex.NativeErrorCode == SYSTEM_TIMEOUT_EXCEPTION_CODE)
            {
                // The post-increment tests the old value, so counts 0–3 pass and the fifth such
                // timeout reconnects. Successful reads never reset the counter.
                if (_faultsCounter++ > 3)
                {
                    _faultsCounter = 0;
                    medium.Close();
                    medium.Open();
                }

                var result = new Result
                {
                    Success = false,
                    ResponseType = RESPONSE_TYPE.NO_RESPONSE,
                    Input = $"MODBUS ERR: Timeout occured, did not receive data, timeout value  = {timeout} ms"
                };

                return result;
            }
            catch (TimeoutException)
            {
                var result = new Result
                {
                    Success = false,
                    ResponseType = RESPONSE_TYPE.NO_RESPONSE,
                    Input = $"MODBUS ERR: Timeout occured, did not receive data, timeout value  = {timeout} ms"
                };

                return result;
            }
            catch (Exception ioe)
            {
                var result = new Result
                {
                    Success = false,
                    ResponseType = RESPONSE_TYPE.NO_RESPONSE,
                    Input = "MODBUS ERR: " + ioe.Message,
                };

                return result;
            }
        }

        public override Result ParseExchange(IConnectionMedium medium, byte[] data, int timeoutMultiplier)
        {
            return base.ParseExchange(medium, data, timeoutMultiplier);
        }

        protected override ModbusValidResponseHandler CreateValidResponseHandler(Result writeResult)
        {
            return new ModbusValidResponseHandler(writeResult.Frame, MODBUS_TYPE.TCP);
        }

        protected override byte[] BuildFrame(byte[] raw)
        {
            // The packet is raw plus 6 header bytes. raw[0], the device address, lands at index 6,
            // and bytes 2–3 stay zero. Example: counter 5 and raw 01 03 00 6B 00 03 give 00 05 00
            // 00 00 06 01 03 00 6B 00 03. The ushort counter wraps from 65535 to 0.
            byte[] packet = new byte[raw.Length + PRECEEDING_CHARACTERS + 1];

            Translator.InsertUInt16(_tcpHeaderCounter++, packet, 0, Endianness.BigEndian);
            Translator.InsertUInt16((byte)raw.Length, packet, 4, Endianness.BigEndian);

            Array.Copy(raw, 0, packet, 6, raw.Length);

            return packet;
        }
    }
}
