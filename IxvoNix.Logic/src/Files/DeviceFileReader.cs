/*
 * Declares an internal class whose only member is an empty parameterless constructor.
 */
namespace IxvoNix.Logic.Files
{
    class DeviceFileReader
    {
        public DeviceFileReader()
        {

        }
    }
}
