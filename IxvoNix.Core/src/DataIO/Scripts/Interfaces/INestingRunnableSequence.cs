/*
 * A sequence that holds child sequences and gives them all at once or one at a time, with Reset.
 */
using System.Collections.Generic;

namespace IxvoNix.Core.DataIO.Scripts.Interfaces
{
    public interface INestingRunnableSequence : IRunnableSequence
    {
        IEnumerable<IRunnableSequence> GetAll();
        IRunnableSequence GetNext();
        void Reset();
    }
}
