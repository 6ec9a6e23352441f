/*
 * An immutable record of operator text, a numeric code and two flags. The flags default to false.
 */
namespace IxvoNix.Logic.Instructions.Models.InstructionList
{
    public class ILInstruction
    {
        public string Operator { get; }
        public int    Code     { get; }
        public bool FirstFlag  { get; }
        public bool SecondFlag { get; }

        public ILInstruction( string op, int code, bool firstFlag = false, bool secondFlag = false )
        {
            Operator   = op;
            Code       = code;
            FirstFlag  = firstFlag;
            SecondFlag = secondFlag;
        }
    }
}
