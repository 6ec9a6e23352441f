/*
 * Variable declaration kinds with fixed codes, where Default is 0.
 */
namespace IxvoNix.Logic.Enums
{
    public enum VariableType
    {
        Default = 0,
        Input = 1,
        Output = 2,
        InputOutput = 3,
        External = 4,
        Temporary = 5,
        Access = 6,
        Global = 7,
        Config = 8
    }
}
