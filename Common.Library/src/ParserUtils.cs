namespace Common.Library
{
    /// <summary>
    /// Lenient number parsing for optional text fields.
    /// </summary>
    public static class ParserUtils
    {
        /// <summary>
        /// The number in text, or 0 when text is empty or not an integer.
        /// </summary>
        public static int ParseIntSafely(string text)
        {
            return int.TryParse(text, out int value) ? value : 0;
        }
    }
}
