/*
 * The kinds of change that can happen to a ladder diagram, where Invalid is the default.
 */
namespace IxvoNix.Logic.Enums
{
    public enum LadderChangeType
    {
        Invalid,
        ElementAdded,
        ElementRemoved,
        ElementMoved,
        ElementPropertyChanged,
        ConnectorIncrement
    }
}
