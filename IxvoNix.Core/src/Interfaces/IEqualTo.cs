/*
 * Lets a reference type compare itself with another instance of T.
 */
namespace IxvoNix.Core.Interfaces
{
    public interface IEqualTo<T> where T : class
    {
        bool IsEqualTo(T instance);
    }
}
