/*
 * Exposes a readable and writable integer Set.
 */
namespace IxvoNix.Core.ConcreteModels.MLG
{
    public interface IUsesSets
    {
        int Set { get; set; }
    }
}
