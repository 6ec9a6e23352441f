/*
 * Internal request kinds, held in Request.Type.
 */
namespace IxvoNix.Connect.Models
{
    internal enum REQUEST_TYPE
    {
        READ,
        WRITE,
        EXCHANGE,
    }
}
