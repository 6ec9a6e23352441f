namespace IxvoNix.Core.ConcreteModels.MLG.ASD2
{
    /// <summary>
    /// Position of each section in <see cref="ASD2_MLG.Sections"/>.
    /// </summary>
    public enum SectionIndexes
    {
        FIRST_SECTION = 0,
        SECOND_SECTION = 1
    }
}
