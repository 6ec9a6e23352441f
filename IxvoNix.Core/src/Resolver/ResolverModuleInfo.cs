/*
 * Immutable outcome for one module: its type identifier, its status and its device address. The
 * address is null for modules found only in the local configuration.
 */
namespace IxvoNix.Core.Resolver
{
    public class ResolverModuleInfo
    {
        public string Name { get; }
        public int? Address { get; }
        public ResolverStatus Status { get; }

        public ResolverModuleInfo(string name, ResolverStatus status, int? address = null)
        {
            Name = name;
            Status = status;
            Address = address;
        }
    }
}
