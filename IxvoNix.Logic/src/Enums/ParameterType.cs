/*
 * The role of a parameter: a plain operand, or an input or output assignment.
 */
namespace IxvoNix.Logic.Enums
{
    public enum ParameterType
    {
        Operand = 0,
        InAssign,
        OutAssign
    }
}
