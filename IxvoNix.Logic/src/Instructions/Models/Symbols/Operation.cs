/*
 * Describes one built-in operator: its symbol, numeric code, two flags and an optional
 * ConstOverride. All of them are fixed by the constructor and have no setters.
 */
namespace IxvoNix.Logic.Instructions.Models.Symbols
{
    public class Operation
    {
        public string Operator { get; }

        public int Code { get; }

        public bool FirstFlag { get; }

        public bool SecondFlag { get; }

        /// <summary>
        /// Null when the constructor argument is left out.
        /// </summary>
        public bool? ConstOverride { get; }

        public Operation(string op, int code, bool firstFlag = false, bool secondFlag = false, bool? constOverride = null)
        {
            Operator = op;
            Code = code;
            FirstFlag = firstFlag;
            SecondFlag = secondFlag;
            ConstOverride = constOverride;
        }
    }
}
