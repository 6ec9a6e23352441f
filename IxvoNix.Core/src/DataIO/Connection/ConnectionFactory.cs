/*
 * Returns a new DirectConnection as the IConnection on every call.
 */
using IxvoNix.Connect.Server;

namespace IxvoNix.Core.DataIO.Connection
{
    public static class ConnectionFactory
    {
        public static IConnection Create()
        {
            return new DirectConnection();
        }
    }
}
