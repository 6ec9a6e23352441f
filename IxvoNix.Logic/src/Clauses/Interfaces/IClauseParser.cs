/*
 * A parser contract: check a text, parse it, or try to parse it into an IClause.
 */
namespace IxvoNix.Logic.Clauses.Interfaces
{
    public interface IClauseParser
    {
        bool Check(string text);
        bool TryParse(string text, out IClause instruction);
        IClause Parse(string text);
    }
}
