namespace IxvoNix.ViewModels.Interfaces
{
    /// <summary>
    /// A module view model whose observers (and those of its managing children) can be blocked
    /// while another exchange with the device needs the link to itself.
    /// </summary>
    public interface IManager
    {
        void ToggleBlockObservers(bool observersBlocked);
    }
}
