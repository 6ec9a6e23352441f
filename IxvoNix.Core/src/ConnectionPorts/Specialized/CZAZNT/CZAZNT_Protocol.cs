/*
 * One network protocol entry with a display name, a port and an enable flag.
 */
using Common.Library.Attributes;

namespace IxvoNix.Core.ConnectionPorts.Specialized.CZAZNT
{
    public class CZAZNT_Protocol : ObservableModel
    {
        private string name;
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        private ushort port;
        public ushort Port
        {
            get { return port; }
            set { SetProperty(ref port, value); }
        }

        private bool enabled;
        public bool Enabled
        {
            get { return enabled; }
            set { SetProperty(ref enabled, value); }
        }

        /// <summary>
        /// Only the name is set here; port and flag start at 0 and false. The Ethernet block stores
        /// the port and flag by list position and never stores the name.
        /// </summary>
        public CZAZNT_Protocol(string header)
        {
            Name = header;
        }
    }
}
