/*
 * Plain holder for the Variable to remove; it performs no validation.
 */
using IxvoNix.Logic.Instructions.Models.Symbols;

namespace IxvoNix.Logic.Ladder.Requests
{
    public class RemoveVariableRequest
    {
        public Variable Target { get; set; }
    }
}
