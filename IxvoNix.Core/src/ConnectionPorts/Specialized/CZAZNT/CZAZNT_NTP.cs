/*
 * One NTP server entry: an enable flag and a four-byte address that starts as all zeros. The
 * Ethernet port reads and writes these entries by their position in its list.
 */
using Common.Library.Attributes;

namespace IxvoNix.Core.ConnectionPorts.Specialized.CZAZNT
{
    public class CZAZNT_NTP : ObservableModel
    {
        private bool enabled;
        public bool Enabled
        {
            get { return enabled; }
            set { SetProperty(ref enabled, value); }
        }

        private byte[] address = new byte[4];
        public byte[] Address
        {
            get { return address; }
            set { SetProperty(ref address, value); }
        }
    }
}
