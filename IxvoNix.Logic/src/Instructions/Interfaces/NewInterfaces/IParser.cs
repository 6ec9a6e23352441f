/*
 * Parses a text into a single ILObject of type T, either throwing or trying.
 */
using IxvoNix.Logic.Instructions.Base;

namespace IxvoNix.Logic.Instructions.Interfaces.NewInterfaces
{
    public interface IParser<T> where T : ILObject
    {
        T Parse( string text );
        bool TryParse( string text, out T obj );
    }
}
