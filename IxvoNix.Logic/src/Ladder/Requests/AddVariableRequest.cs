/*
 * Plain data holder that pairs a variable name with its value, both as text.
 */
using IxvoNix.Logic.Instructions.Models.Symbols;

namespace IxvoNix.Logic.Ladder.Requests
{
    public class AddVariableRequest
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
