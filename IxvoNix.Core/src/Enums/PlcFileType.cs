/*
 * PLC file formats, where Invalid is 0 and the rest follow as 1 to 3.
 */
namespace IxvoNix.Core.Enums
{
    public enum PlcFileType
    {
        Invalid = 0,
        Compiled,
        InstructionList,
        LadderDiagram
    }
}
