/*
 * A contract for producing a deep copy of type T.
 */
namespace IxvoNix.Logic.Instructions.Models
{
    public interface IDeepCloneable<T>
    {
        T DeepClone( );
    }
}
