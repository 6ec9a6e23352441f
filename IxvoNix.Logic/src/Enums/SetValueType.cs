/*
 * The source of a set value: none, a constant, or a relative address.
 */
namespace IxvoNix.Logic.Enums
{
    public enum SetValueType
    {
        None = 0,
        Constant = 1,
        RelativeAddress = 2,
    }
}
