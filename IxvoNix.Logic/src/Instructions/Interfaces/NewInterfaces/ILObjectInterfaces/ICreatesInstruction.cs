/*
 * Objects that can produce a single IInstruction.
 */
namespace IxvoNix.Logic.Instructions.Interfaces.NewInterfaces.ILObjectInterfaces
{
    public interface ICreatesInstruction
    {
        IInstruction Create( );
    }
}
