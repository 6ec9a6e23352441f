/*
 * A clause type that adds nothing to ClauseBase beyond its own type.
 */
namespace IxvoNix.Logic.Clauses.Concrete
{
    public class TYPE_Clause : ClauseBase
    {
    }
}
