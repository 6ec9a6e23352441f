/*
 * Declares BufferViewModel, a class with no members and no base type.
 */
namespace IxvoNix.ViewModels.Concrete.Modules.ZSZ
{
    public class BufferViewModel
    {

    }
}
