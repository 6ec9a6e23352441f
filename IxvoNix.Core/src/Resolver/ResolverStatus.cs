/*
 * Three-valued status in which Exists is zero, so default(ResolverStatus) equals Exists.
 */
namespace IxvoNix.Core.Resolver
{
    public enum ResolverStatus
    {
        Exists = 0,
        NotFoundInProgram,
        NotFoundInDevice,
    }
}
