/*
 * Implements IClauseParser. Each of Check, Parse and TryParse throws NotImplementedException as
 * soon as it is called, so no call returns a value.
 */
using System;
using IxvoNix.Logic.Clauses.Interfaces;

namespace IxvoNix.Logic.Clauses.Parsers
{
    public class CommonParser : IClauseParser
    {
        public bool Check(string text)
        {
            throw new NotImplementedException();
        }

        public IClause Parse(string text)
        {
            throw new NotImplementedException();
        }

        public bool TryParse(string text, out IClause instruction)
        {
            throw new NotImplementedException();
        }
    }
}
