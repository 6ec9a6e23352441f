/*
 * An abstract base that gives every clause a settable Name.
 */
namespace IxvoNix.Logic.Clauses
{
    public abstract class ClauseBase
    {
        public string Name { get; set; }
    }
}
