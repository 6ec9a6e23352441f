/*
 * Declares an empty class that holds no state and has no behaviour.
 */
using System.Runtime.CompilerServices;

namespace IxvoNix.Core
{
    public class PointTrackBinding
    {
        public PointTrackBinding()
        {
        }
    }
}
