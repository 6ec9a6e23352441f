/*
 * Base class for the Modbus RTU and TCP transports. ParseOut opens the medium when needed, has the
 * subclass wrap the PDU with BuildFrame, runs the frame through _protocolHandler and writes it.
 * ParseExchange then reads the reply through the subclass's ParseIn, passing in a handler built
 * from the sent frame so the reply can be matched to its request. A subclass must set
 * _protocolHandler in its constructor. _buffer and _bufferIndex are reused by every ParseIn call
 * on an instance.
 */
using System;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Mediums;
using IxvoNix.Connect.Models;
using IxvoNix.Connect.Protocols.ModbusProtocol.Handlers;

namespace IxvoNix.Connect.Protocols.ModbusProtocol
{
    public abstract class ModbusProtocol : IProtocol
    {
        public const int PAGE_LENGTH = 32;
        public const int TIMEOUT_BASE_VALUE = 100;
        protected const int PRECEEDING_CHARACTERS = 5;
        protected const int SYSTEM_TIMEOUT_EXCEPTION_CODE = 0x274C;
        protected const int NO_DATA_CODE = 4;
        protected const int BUFFER_LENGTH = 512;
        protected const int DEVICE_IDENTIFICATION_FUNCTION = 43;
        protected int _timeoutBase = TIMEOUT_BASE_VALUE;
        protected ModbusFrameHandlerChain _protocolHandler;
        protected int _faultsCounter;
        protected ushort _tcpHeaderCounter;

        protected byte[] _buffer = new byte[BUFFER_LENGTH];
        protected int _bufferIndex;
        private readonly byte[] _functionsWithLength = { 0x01, 0x02, 0x03, 0x04, 0x17 };

        public ModbusProtocol(int timeout)
        {
            // A zero or negative timeout keeps the 100 ms default.
            _timeoutBase = timeout > 0 ? timeout : _timeoutBase;
        }

        public abstract Result ParseIn(IConnectionMedium medium, int timeoutMultiplier,
            IValidResponseHandler handler = null);

        public virtual Result ParseOut(byte[] data, IConnectionMedium medium)
        {
            if (!medium.Connected)
                medium.Open();

            var frame = BuildFrame(data);

            // Exceptions from the handler chain are not caught here, so they leave ParseOut before
            // anything is written.
            _protocolHandler.Handle(frame);

            // Because of short-circuiting, Write is only attempted when the medium is both viable
            // and connected.
            var success = medium.Viable && medium.Connected && medium.Write(frame);

            var result = new Result
            {
                Success = success,
                Frame = frame,
                Output = success ? "MODBUS REQ: " + BitConverter.ToString(frame) : "MODBUS ERR: Connection state invalid, could not write out"
            };

            return result;
        }

        public virtual Result ParseExchange(IConnectionMedium medium, byte[] data, int timeoutMultiplier)
        {
            var resultWrite = ParseOut(data, medium);

            if (resultWrite.Success)
            {
                var resultRead = ParseIn(medium, timeoutMultiplier, CreateValidResponseHandler(resultWrite));
                // The read result keeps the response text in Input and takes the request text into
                // Output.
                resultRead.Output = resultWrite.Output;
                return resultRead;
            }

            return resultWrite;
        }

        protected bool IsDeviceIdentification(int readByte)
        {
            return readByte == DEVICE_IDENTIFICATION_FUNCTION;
        }

        protected bool IsException(int readByte)
        {
            // A set high bit marks an exception reply; for example, 0x83 answers a failed 0x03.
            return (readByte & 128) > 0;
        }

        /// <summary>
        /// Replies to these functions carry a byte count right after the function code.
        /// </summary>
        protected bool IsFrameWithLength(int readByte)
        {
            return Array.Exists(_functionsWithLength, v => v == readByte);
        }

        /// <summary>
        /// Code 4 gives ERROR_NO_DATA whatever the retry flag says. For example, code 143 with
        /// retry true gives ERROR_RETRY.
        /// </summary>
        protected RESPONSE_TYPE ResolveResponseType(bool retry, int code)
        {
            if (code == NO_DATA_CODE)
                return RESPONSE_TYPE.ERROR_NO_DATA;

            if (!retry)
                return RESPONSE_TYPE.ERROR_DROP;

            return RESPONSE_TYPE.ERROR_RETRY;
        }

        protected abstract ModbusValidResponseHandler CreateValidResponseHandler(Result writeResult);

        protected abstract byte[] BuildFrame(byte[] raw);
    }
}
