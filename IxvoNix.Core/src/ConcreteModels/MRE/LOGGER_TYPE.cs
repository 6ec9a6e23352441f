/*
 * Logger kinds with implicit values 0 to 2 in declaration order.
 */
namespace IxvoNix.Core.ConcreteModels.MRE
{
    public enum LOGGER_TYPE
    {
        ARZ,
        ARS,
        ARP
    }
}
