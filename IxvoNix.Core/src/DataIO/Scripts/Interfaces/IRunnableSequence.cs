/*
 * Runs against a connection medium and returns a string result.
 */
using IxvoNix.Connect.Mediums;

namespace IxvoNix.Core.DataIO.Scripts.Interfaces
{
    public interface IRunnableSequence
    {
        string Run(IConnectionMedium medium);
    }
}
