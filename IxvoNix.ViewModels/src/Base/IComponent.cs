/*
 * Lets a component expose, and replace, the view model it works with.
 */
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Base
{
    public interface IComponent
    {
        ViewModelBase ViewModel { get; set; }
    }
}
