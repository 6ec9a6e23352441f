/*
 * Description kinds, where Invalid is the zero default.
 */
namespace IxvoNix.Logic.Enums
{
    public enum DescriptionType
    {
        Invalid = 0,
        Header,
        Signal
    }
}
