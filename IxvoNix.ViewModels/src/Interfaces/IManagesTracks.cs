namespace IxvoNix.ViewModels.Interfaces
{
    /// <summary>
    /// A module view model that reports the buffered states of its tracks together with its
    /// address on the device bus.
    /// </summary>
    public interface IManagesTracks
    {
        int GetAddress();

        /// <summary>
        /// One entry per track in list order; null where the state is not known.
        /// </summary>
        bool?[] GetStates();
    }
}
