/*
 * Serial port with an added, plain IsMaster flag.
 */
using IxvoNix.Core.ConnectionPorts.Standard;

namespace IxvoNix.Core.ConcreteModels.MLG.OTS.Ports
{
    public class OTS_SerialCommPort : SerialCommPort
    {
        public bool IsMaster { get; set; }
    }
}
