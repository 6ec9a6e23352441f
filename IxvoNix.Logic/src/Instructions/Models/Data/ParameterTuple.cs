/*
 * Three integers with the same names as IInstruction's Type, Argument and Index.
 */
namespace IxvoNix.Logic.Instructions.Models.Data
{
    public class ParameterTuple
    {
        public int Type { get; set; }
        public int Argument { get; set; }
        public int Index { get; set; }
    }
}
