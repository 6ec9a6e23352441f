/*
 * Accepts a module taking more than one place only at positions 0, 1, 2, 9, 10 or 11; single-place
 * modules pass anywhere.
 */
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Hardware
{
    public class DoubleModulePositionRule : IHardwareRule
    {
        private int[] _doubleModuleAvailablePositions = new[] { 0, 1, 2, 9, 10, 11 };

        public bool Evaluate(IxvoNix.Core.ConcreteModels.MLG.ModuleInfo item, int pos)
        {
            return item.Places <= 1 || this._doubleModuleAvailablePositions.Contains(pos);
        }
    }
}
