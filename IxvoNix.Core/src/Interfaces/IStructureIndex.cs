/*
 * Exposes one integer, StructureIndex, through a getter-only property.
 */
namespace IxvoNix.Core.Interfaces
{
    public interface IStructureIndex
    {
        int StructureIndex { get; }
    }
}
