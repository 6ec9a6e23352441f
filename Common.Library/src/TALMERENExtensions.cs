namespace Common.Library
{
    /// <summary>
    /// The extension form of TALMERENUtils.IsConfirmationFrame, for lambdas such as
    /// x => x.IsConfirmationFrame().
    /// </summary>
    public static class TALMERENExtensions
    {
        public static bool IsConfirmationFrame(this byte[] frame)
        {
            return TALMERENUtils.IsConfirmationFrame(frame);
        }
    }
}
