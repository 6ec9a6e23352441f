/*
 * Lists extra labels and inserts a set of them, with insertion returning an int.
 */
using System.Collections.Generic;

namespace IxvoNix.Core.Interfaces
{
    public interface IHasAdditionalLabels
    {
        IEnumerable<string> EnumerateAdditionalLabels();
        int InsertAdditionalLabels(IEnumerable<string> labels);
    }
}
