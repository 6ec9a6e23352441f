/*
 * Sends and reads Modbus RTU frames over a byte-stream medium. BuildFrame appends a CRC16 of the
 * PDU. ParseIn reads the reply byte by byte into the shared buffer, and the function code decides
 * how many bytes follow. The whole reply is then checked by the handler chain and, if one is
 * given, by the request-matching handler. Every failure is returned as a Result with Success
 * false.
 */
using System;
using System.Threading.Tasks;
using Common.Library.Calculations.Crc16;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Mediums;
using IxvoNix.Connect.Models;
using IxvoNix.Connect.Protocols.ModbusProtocol.Handlers;

namespace IxvoNix.Connect.Protocols.ModbusProtocol
{
    public class ModbusRtuProtocol : ModbusProtocol
    {
        public ModbusRtuProtocol(int timeout) : base(timeout)
        {
            _protocolHandler = new ModbusFrameHandlerChain(MODBUS_TYPE.RTU);
        }

        public override Result ParseIn(IConnectionMedium medium, int timeoutMultiplier, IValidResponseHandler handler = null)
        {
            var b = 0;
            // Example: multiplier 2 with a base of 100 gives 600 ms. The TCP class has no factor
            // of 3.
            var timeout = 3 * timeoutMultiplier * _timeoutBase;

            Array.Clear(_buffer, 0, _buffer.Length);

            _bufferIndex = 0;

            try
            {
                medium.ReadTimeout = timeout;

                // DEV ADDRESS
                b = medium.ReadByte();
                // A negative first read is reported as TimeoutException, which the catch below
                // turns into NO_RESPONSE.
                if (b < 0)
                    throw new TimeoutException("Timeout");
                _buffer[_bufferIndex++] = (byte) b;

                // FUNCTION CODE
                b = medium.ReadByte();
                _buffer[_bufferIndex++] = (byte) b;

                // An exception reply ends with the exception code and two CRC bytes.
                if (IsException(b))
                {
                    _buffer[_bufferIndex++] = (byte) medium.ReadByte();
                    _buffer[_bufferIndex++] = (byte) medium.ReadByte();
                    _buffer[_bufferIndex++] = (byte) medium.ReadByte();
                }
                else if (IsDeviceIdentification(b))
                {
                    // Five fixed bytes come first, then the object count, then each object's id,
                    // length and value. One 3-byte object gives 2+5+1+2+3+2 = 15 bytes.
                    _buffer[_bufferIndex++] = (byte) medium.ReadByte();
                    _buffer[_bufferIndex++] = (byte) medium.ReadByte();
                    _buffer[_bufferIndex++] = (byte) medium.ReadByte();
                    _buffer[_bufferIndex++] = (byte) medium.ReadByte();
                    _buffer[_bufferIndex++] = (byte) medium.ReadByte();

                    var objectsCount = medium.ReadByte();
                    _buffer[_bufferIndex++] = (byte) objectsCount;

                    for (var i = 0; i < objectsCount; ++i)
                    {
                        _buffer[_bufferIndex++] = (byte) medium.ReadByte();
                        var objLen = _buffer[_bufferIndex++] = (byte) medium.ReadByte();
                        for (var j = 0; j < objLen; ++j)
                        {
                            b = _buffer[_bufferIndex++] = (byte) medium.ReadByte();
                        }
                    }

                    _buffer[_bufferIndex++] = (byte) medium.ReadByte(); //CRC 1
                    _buffer[_bufferIndex++] = (byte) medium.ReadByte(); //CRC 2
                }
                else if (IsFrameWithLength(b))
                {
                    // Example: reading two registers returns byte count 4, so the whole reply is
                    // 1+1+1+4+2 = 9 bytes.
                    var len = b = medium.ReadByte();
                    _buffer[_bufferIndex++] = (byte) len;

                    for (var i = 0; i < len; ++i)
                    {
                        b = medium.ReadByte();
                        _buffer[_bufferIndex++] = (byte) b;
                    }

                    _buffer[_bufferIndex++] = (byte) medium.ReadByte(); //CRC 1
                    _buffer[_bufferIndex++] = (byte) medium.ReadByte(); //CRC 2
                }
                else
                {
                    // Other function codes are read until ReadByte returns a negative value. More
                    // than 512 bytes overruns _buffer, and the general catch reports that.
                    while ((b = medium.ReadByte()) >= 0)
                    {
                        _buffer[_bufferIndex++] = (byte) b;
                    }
                }

                var completeResponseData = new byte[_bufferIndex];
                Array.Copy(_buffer, 0, completeResponseData, 0, completeResponseData.Length);

                // Address, function, byte count and CRC are dropped, and four zero bytes are
                // placed in front, so the payload starts at index 4 as in the TCP Frame. A 9-byte
                // reply gives 8 bytes: four zeros and four register bytes. Replies under 5 bytes
                // give a negative size and throw.
                var data = new byte[(_bufferIndex - 3 - 2) + 4];
                Array.Copy(_buffer, PRECEEDING_CHARACTERS - 2, data, 4, data.Length - 4);

                // A ModbusException from either check lands in the first catch below.
                _protocolHandler.Handle(completeResponseData);

                if (handler != null)
                {
                    handler.Handle(completeResponseData);
                }

                var result = new Result
                {
                    Success = true,
                    ResponseType = RESPONSE_TYPE.RESPONSE_VALID,
                    Frame = data,
                    Input = "MODBUS RES: " + BitConverter.ToString(completeResponseData)
                };

                return result;
            }
            catch (ModbusException mde)
            {
                var type = ResolveResponseType(mde.Retry, mde.Code);

                // Code 143 comes from a mismatched reply. The code waits 100 ms, then clears the
                // medium before returning.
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

        protected override ModbusValidResponseHandler CreateValidResponseHandler(Result writeResult)
        {
            return new ModbusValidResponseHandler(writeResult.Frame, MODBUS_TYPE.RTU);
        }

        /// <summary>
        /// BitConverter gives the CRC in host order, which on little-endian hosts puts the low byte
        /// first, as RTU frames carry it.
        /// </summary>
        protected override byte[] BuildFrame(byte[] raw)
        {
            var output = new System.Collections.Generic.List<byte>(raw.Length + 8 + 2);

            for (var i = 0; i < raw.Length; i++)
            {
                output.Add(raw[i]);
            }

            var checkSumBytes = BitConverter.GetBytes(Crc16.Compute(raw));

            for (var i = 0; i < checkSumBytes.Length; i++)
            {
                output.Add(checkSumBytes[i]);
            }

            return output.ToArray();
        }
    }
}
