/*
 * Objects that resolve their symbols through an IOperationsResolver.
 */
using IxvoNix.Logic.Instructions.Services;

namespace IxvoNix.Logic.Instructions.Interfaces.NewInterfaces.ILObjectInterfaces
{
    public interface IRequiresResolver
    {
        void Visit( IOperationsResolver resolver );
    }
}
