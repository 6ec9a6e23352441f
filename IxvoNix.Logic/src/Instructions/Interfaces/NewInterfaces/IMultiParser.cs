/*
 * Tries to parse one text into several ILObjects at once.
 */
using IxvoNix.Logic.Instructions.Base;

namespace IxvoNix.Logic.Instructions.Interfaces.NewInterfaces
{
    public interface IMultiParser
    {
        bool TryParse( string text, out ILObject[] objCollection );
    }
}
