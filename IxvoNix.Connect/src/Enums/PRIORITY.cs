namespace IxvoNix.Connect.Enums
{
    /// <summary>
    /// Represents the priority of the connetion request.
    /// </summary>
    public enum PRIORITY
    {
        /// <summary>
        /// MEDIUM is 0 and so is the default; the numbers do not follow urgency.
        /// </summary>
        MEDIUM,
        LOW,
        HIGH
    }
}
