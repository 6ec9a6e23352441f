/*
 * Keeps a process-wide list of connection mediums and hands out a shared instance for each set of
 * connection settings. CreateMedium first drops every medium whose Viable is false, then
 * dispatches on the requested medium type. The serial and Ethernet paths validate the request and
 * look for an existing medium whose Compare accepts it; they create and register a new medium only
 * when none is found. Emergency serial requests are matched only against emergency mediums, so
 * they get their own instance even when a regular medium exists for the same port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Models;

namespace IxvoNix.Connect.Mediums
{
    public static class MediumFactory
    {
        #region Class members

        #region Private members

        /// <summary>
        /// Shared by all callers; entries are added on creation and removed only by
        /// RemoveFaultyMediums.
        /// </summary>
        private static List<IConnectionMedium> _connectionMediums = new List<IConnectionMedium>(8);

        #region Helpers

        /// <summary>
        /// Attempts to remove faulty mediums
        /// </summary>
        private static void RemoveFaultyMediums()
        {
            // Runs at the start of every CreateMedium, so a medium that became non-viable is
            // replaced the next time its settings are requested.
            _connectionMediums.RemoveAll(x => !x.Viable);
        }

        private static IConnectionMedium GetMediumWithSameParameters(IEnumerable<IConnectionMedium> mediums, ConnectionRequest request)
        {
            // The first match in list order wins; each medium's own Compare decides what counts as
            // the same settings.
            IConnectionMedium possibleIdent =
                mediums.FirstOrDefault(x => x.Compare(request));

            return possibleIdent;
        }
        #endregion
        #endregion

        #region Public members

        public static IEnumerable<IConnectionMedium> GetMediums()
        {
            // Returns a copy, so callers cannot change the shared list through it.
            return _connectionMediums.ToArray();
        }

        #region Instance creation methods

        public static IConnectionMedium CreateMedium(ConnectionRequest info)
        {
            RemoveFaultyMediums();
            // Both serial variants share one path, which picks the class from the medium type.
            if (info.Medium == MEDIUM_TYPE.SERIALPORT ||
                info.Medium == MEDIUM_TYPE.EM_SERIALPORT)
                return CreateSerialMedium(info);
            if (info.Medium == MEDIUM_TYPE.ETHERNET)
                return CreateEthernetMedium(info);

            throw new ArgumentException($"In {nameof(CreateMedium)} in {nameof(MediumFactory)}, " +
                                        $"argument {nameof(info.Medium)} has invalid value: {info.Medium}");
        }

        #region Ethernet medium

        private static IConnectionMedium CreateEthernetMedium(ConnectionRequest request)
        {
            (IPAddress ipAddress, UInt16 portNumber) = ValidateEthernetMediumArguments(request);

            // Validation runs first, so an invalid request throws before the cache is searched.
            IConnectionMedium possibleMedium = GetMediumWithSameParameters(_connectionMediums, request);

            if (possibleMedium == null)
            {
                possibleMedium =  new EthernetMedium(ipAddress, portNumber);
                _connectionMediums.Add(possibleMedium);
            }

            return possibleMedium;
        }

        #endregion

        #region serial medium

        /// <summary>
        /// Checks only the name, baud rate and stop bits; parity and data bits go to the SerialPort
        /// constructor without checks here.
        /// </summary>
        private static System.IO.Ports.SerialPort ValidateSerialMediumArguments(ConnectionRequest request)
        {
            if (request == null)
            {
                throw new ArgumentException("Connection request null");
            }

            //regular serial port values
            if (string.IsNullOrEmpty(request.PortName))
                throw new ArgumentException("PortName value invalid");
            if (request.BaudRate <= 0)
                throw new ArgumentException("BaudRate value invalid");
            // Only ONE and TWO are accepted; any other STOP_BITS value throws.
            if (request.StopBits != STOP_BITS.ONE &&
                request.StopBits != STOP_BITS.TWO)
            {
                throw new ArgumentException("StopBits value invalid");
            }

            // The port is built even when an existing medium is reused below; in that case it is
            // never opened and is not kept.
            System.IO.Ports.SerialPort port =
                new System.IO.Ports.SerialPort(request.PortName,
                                               request.BaudRate,
                                               (System.IO.Ports.Parity)request.Parity,
                                               request.DataBits,
                                               (System.IO.Ports.StopBits)request.StopBits);
            return port;
        }

        private static IConnectionMedium CreateSerialMedium(ConnectionRequest request)
        {
            System.IO.Ports.SerialPort port = ValidateSerialMediumArguments(request);
            // The search covers every medium, so a regular request may be served by an existing
            // emergency medium whose Compare matches the same five settings.
            IConnectionMedium          result = GetMediumWithSameParameters(_connectionMediums, request);

            if (request.Medium == MEDIUM_TYPE.EM_SERIALPORT)
            {
                // The emergency type requires an EmergencySerialPortMedium. A regular medium with
                // the same settings is not reused; a separate emergency entry is kept for the port.
                result = GetMediumWithSameParameters(_connectionMediums.OfType<EmergencySerialPortMedium>(), request);
                if (result == null ||
                    !(result is EmergencySerialPortMedium))

                {
                    result = new EmergencySerialPortMedium(port);
                    _connectionMediums.Add(result);
                }
            } 
            else
            if (result == null)
            {
                result = new SerialPortMedium(port);
                _connectionMediums.Add(result);
            }

            return result;
        }

        #endregion

        #region validation methods
        /// <summary>
        ///  Validates arguments related to ethernet medium, others are validated internally
        /// </summary>
        /// <param name="request">Request to validate</param>
        /// <returns>parsed arguments({ipAddress}, {port})</returns>
        /// <exception cref="ArgumentException">Invalid arguments provided</exception>
        private static (IPAddress ipAddress, UInt16 port) ValidateEthernetMediumArguments(ConnectionRequest request)
        {
            if (request == null)
            {
                throw new ArgumentException("Connection request null");
            }

            //medium type specific parameters ethernet
            if (string.IsNullOrEmpty(request.Address) || !IPAddress.TryParse(request.Address, out IPAddress ipAddress))
                throw new ArgumentException("Address value invalid");
            // Ports above 65535 pass this check but make Convert.ToUInt16 throw an
            // OverflowException.
            if (request.Port <= 0)
                throw new ArgumentException("Port value invalid");

            return (ipAddress, Convert.ToUInt16(request.Port));
        }

        #endregion

        #endregion
        #endregion
        #endregion
    }
}
