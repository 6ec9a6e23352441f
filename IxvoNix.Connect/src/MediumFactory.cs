/*
 * Hands out shared connection mediums from one static list, reusing a serial medium with the same
 * port name or an Ethernet medium with the same address and port instead of building another.
 * CreateMedium and GetMediums both first remove from the list every medium whose IsViable returns
 * false, so a medium that stops being viable is built anew on the next request for it.
 */
using IxvoNix.Connect.Mediums;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net;

namespace IxvoNix.Connect
{
    public class MediumFactory
    {
        private static List<IConnectionMedium> connectionMediums = new List<IConnectionMedium>();
        public static IConnectionMedium CreateMedium(CONNECTIONMEDIUMTYPE type, params object[] parameters)
        {
            checkForInvalidMediums();
            switch (type)
            {
                case CONNECTIONMEDIUMTYPE.SERIALPORT:
                    // The first parameter must be a SerialPort; any other type throws
                    // InvalidCastException.
                    var port = (SerialPort)parameters[0];
                    var smedium = connectionMediums.OfType<SerialPortMedium>().FirstOrDefault(x => x.port.PortName == port.PortName);
                    if (smedium != null) return smedium;
                    smedium = new SerialPortMedium(port);
                    connectionMediums.Add(smedium);
                    return smedium;
                case CONNECTIONMEDIUMTYPE.ETHERNET:
                    var ipAddress = IPAddress.Parse(parameters[0] as string);
                    // Convert.ToInt16 limits the port to 32767, so a value such as 50000 throws
                    // OverflowException.
                    var Port = Convert.ToInt16(parameters[1]);
                    var emedium = connectionMediums.OfType<EthernetMedium>().FirstOrDefault(x => ipAddress.Equals(x.ipAddress) && x.portNumber == Port);
                    if (emedium != null) return emedium;
                    emedium = new EthernetMedium(ipAddress, Port);
                    connectionMediums.Add(emedium);
                    return emedium;
                default:
                    throw new ArgumentException("There was no such connection type");
            }
        }

        private static void checkForInvalidMediums()
        {
            connectionMediums.RemoveAll(x => !x.IsViable());
        }

        public static List<IConnectionMedium> GetMediums()
        {
            checkForInvalidMediums();
            return connectionMediums;
        }
    }
}
