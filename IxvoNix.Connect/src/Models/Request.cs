/*
 * Internal record of one queued operation: its kind, priority, medium, protocol, outgoing frame
 * and timeout multiplier.
 */
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Mediums;
using IxvoNix.Connect.Protocols;
using System;

namespace IxvoNix.Connect.Models
{
    internal sealed class Request
    {
        public REQUEST_TYPE Type { get; set; }
        public PRIORITY Priority { get; set; }
        public IConnectionMedium Medium { get; set; }
        public IProtocol Protocol { get; set; }
        public byte[] Frame { get; set; }
        /// <summary>
        /// Same role as the timeoutMultiplier parameter of IProtocol.ParseIn and ParseExchange.
        /// </summary>
        public int TimeoutMultiplier { get; set; }
    }
}
