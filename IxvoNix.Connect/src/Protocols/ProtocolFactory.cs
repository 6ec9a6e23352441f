/*
 * Maps the protocol type in a connection request to a new protocol object and passes the request's
 * timeout to its constructor. Each call builds a fresh instance, so state kept per instance, such
 * as the TALMEREN receive buffer, is never shared between connections.
 */
using System;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Models;
using IxvoNix.Connect.Protocols.IEC103;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Connect.Protocols.TALMERENProtocol;

namespace IxvoNix.Connect.Protocols
{
    /// <summary>
    /// Class ProtocolFactory.
    /// </summary>
    public static class ProtocolFactory
    {
        /// <summary>
        /// Creates the protocol.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>IProtocol.</returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public static IProtocol CreateProtocol(ConnectionRequest request)
        {
            switch (request.Protocol)
            {
                case PROTOCOL_TYPE.TALMEREN:
                    return new TALMERENProtocol.TALMERENProtocol(request.Timeout);
                case PROTOCOL_TYPE.MODBUS_TCP:
                    return new ModbusTcpProtocol(request.Timeout);
                case PROTOCOL_TYPE.MODBUS_RTU:
                    return new ModbusRtuProtocol(request.Timeout);
                case PROTOCOL_TYPE.IEC60870_5_103:
                    return new IEC103Protocol(request.Timeout);
                // Any protocol type without a case here fails with NotImplementedException rather
                // than returning null.
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
