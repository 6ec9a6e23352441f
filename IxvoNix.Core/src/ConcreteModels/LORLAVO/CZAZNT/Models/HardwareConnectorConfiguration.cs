/*
 * Holds one ushort identifier per place on a connector. The array starts zero-filled with the
 * given length, so a negative count throws when the array is created.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    public class HardwareConnectorConfiguration
    {
        public ushort[] Identificators { get; set; }

        public HardwareConnectorConfiguration(int numberOfAvailablePlaces)
        {
            Identificators = new ushort[numberOfAvailablePlaces];
        }
    }
}
