/*
 * A read-only clause contract that exposes only a Name.
 */
namespace IxvoNix.Logic.Clauses.Interfaces
{
    public interface IClause
    {
        string Name { get; }
    }
}
