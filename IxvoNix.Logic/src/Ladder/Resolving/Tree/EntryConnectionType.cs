/*
 * How an entry connects: none, serial or parallel.
 */
namespace IxvoNix.Logic.Ladder.Resolving.Tree
{
    public enum EntryConnectionType
    {
        None,
        Serial,
        Parallel
    }
}
