namespace IxvoNix.ViewModels.Concrete.Modules.MLG
{
    /// <summary>
    /// Kind of PSN-3D unblocking, sent as the command number of the unblocking order.
    /// </summary>
    public enum DEBLOCKAGE_TYPE : byte
    {
        /// <summary>
        /// Unblocking of the switch ordered by hand, as with the unblocking button.
        /// </summary>
        SWITCH_MANUAL
    }
}
