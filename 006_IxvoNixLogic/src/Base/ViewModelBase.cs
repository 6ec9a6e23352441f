using IxvoNix.Core;

namespace IxvoNix.ViewModels.Base
{
    /// <summary>
    /// Base of every view model: properties set through SetProperty notify the view. It stands in
    /// the Logic assembly so that the editors here and the view models above share it.
    /// </summary>
    public class ViewModelBase : ObservableModel
    {
    }
}
