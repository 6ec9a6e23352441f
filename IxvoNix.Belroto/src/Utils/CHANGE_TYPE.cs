namespace IxvoNix.Belroto.Utils
{
    /// <summary>
    /// Whether a plot was added to or removed from the display.
    /// </summary>
    public enum CHANGE_TYPE
    {
        ADD,
        REMOVE
    }
}
