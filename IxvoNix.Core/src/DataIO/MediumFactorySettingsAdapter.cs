/*
 * Reads the medium type from application settings and builds a matching connection medium. A
 * serial medium is built from port name, bit rate, parity, data bits and stop bits. An ethernet
 * medium is built from a destination address and port. The chosen parameters are logged. Any other
 * type yields null.
 */
using System.IO.Ports;
using IxvoNix.Connect;

namespace IxvoNix.Core.DataIO
{
    public static class MediumFactorySettingsAdapter
    {
        public static IConnectionMedium CreateUsingApplicationSettings()
        {
            switch ((CONNECTIONMEDIUMTYPE)Settings.Database.GetSettingValue("ConnectionMediumType"))
            {
                case CONNECTIONMEDIUMTYPE.SERIAL:
                    // Numeric settings are parsed from their string form whatever their stored
                    // type. Parity and StopBits are cast directly, so they must be stored as that
                    // enum or its underlying int.
                    SerialPort serialPort = new SerialPort(
                         (string)Settings.Database.GetSettingValue("Port"),
                         int.Parse(Settings.Database.GetSettingValue("BitRate").ToString()),
                         (Parity)Settings.Database.GetSettingValue("Parity"),
                         int.Parse(Settings.Database.GetSettingValue("DataBits").ToString()),
                         (StopBits)Settings.Database.GetSettingValue("StopBits"));

                    // The SerialPort is handed to the factory unopened.
                    IConnectionMedium medium = MediumFactory.CreateMedium(CONNECTIONMEDIUMTYPE.SERIAL, serialPort);

                    Reporter.Log(null, Reporter.TYPE.INFO, "Serial parameters: " + $"{serialPort.PortName}, {serialPort.BaudRate}, {serialPort.Parity}, {serialPort.DataBits}, {serialPort.StopBits}" );

                    return medium;
                case CONNECTIONMEDIUMTYPE.ETHERNET:
                    string destinationIPAddress = (string)Settings.Database.GetSettingValue("DestinationIPAddress");
                    int destinationPort = int.Parse(Settings.Database.GetSettingValue("DestinationPort").ToString());
                    Reporter.Log(null, Reporter.TYPE.INFO, $"Ethernet parameters: {destinationIPAddress}, {destinationPort}"); 
                    return MediumFactory.CreateMedium(CONNECTIONMEDIUMTYPE.ETHERNET, destinationIPAddress, destinationPort);
                default:
                    // Callers get null here. StartConnectionTasks, for one, rejects a null medium.
                    return null; 
            }  
        }
    }
    
}
