namespace IxvoNix.Belroto.Utils
{
    /// <summary>
    /// Chart group a plot is shown in: analog values or binary states.
    /// </summary>
    public enum PLOT_TYPE
    {
        ANALOG,
        DIGITAL
    }
}
