/*
 * Creates the protocol named by the ConnectionProtocolType setting, which must hold that enum or
 * its underlying integer.
 */
using IxvoNix.Connect;

namespace IxvoNix.Core.DataIO
{
    public static class ProtocolFactorySettingsAdapter
    {
        public static IProtocol CreateUsingApplicationSettings()
        {
            return ProtocolFactory.CreateProtocol((CONNECTIONPROTOCOLTYPE) Settings.Database.GetSettingValue("ConnectionProtocolType")); 
        }
    }
}
