/*
 * Abstract base for instruction-list objects with an order number (default 0), a label and deep
 * cloning.
 */
namespace IxvoNix.Logic.Instructions.Base
{
    public abstract class ILObject : IxvoNix.Logic.Instructions.Models.IDeepCloneable<ILObject>
    {
        public int Order { get; set; } = 0;

        public string Label { get; set; }

        public abstract ILObject DeepClone();
    }
}
