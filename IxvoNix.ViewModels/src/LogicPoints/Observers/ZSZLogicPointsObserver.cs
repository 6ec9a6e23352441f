/*
 * Observer for ZSZ modules that builds its logic point states from two buffers of observed data.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Components;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.LogicPoints.Observers
{
    /// <summary>
    /// ZSZ observer implementation class. Used to observe logic points.
    /// </summary>
    public class ZSZLogicPointsObserver : LogicPointsObserver
    {
        public ZSZLogicPointsObserver(ModuleBaseViewModel parent)
            : base(parent) { }

        /// <summary>
        /// Too few buffers counts as a fault. Otherwise the fault counter is reset, and up to 16
        /// bytes from each of the first two buffers, at most 32 in all, are joined in order and
        /// parsed into states.
        /// </summary>
        public override void HandleData(List<byte[]> bufferData)
        {
            if (bufferData == null || bufferData.Count < Asks)
            {
                HandleFault();
                return;
            }
            _faults = 0;
            byte[] firstData = bufferData[0].Take(16).ToArray();
            byte[] secondData = bufferData[1].Take(16).ToArray();

            IList<bool> points = ParseStates(firstData.Concat(secondData));
            InterpretStates(points);
        }
    }
}
