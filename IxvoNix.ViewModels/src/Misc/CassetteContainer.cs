/*
 * Holds one cassette's modules in a get-only ObservableCollection that starts empty and is changed
 * in place rather than replaced.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MWE;
using System.Collections.ObjectModel;

namespace IxvoNix.ViewModels.Misc
{
    public class CassetteContainer : ObservableModel
    {
        #region Properties

        public ObservableCollection<ModuleBaseViewModel> Modules { get; }

        #endregion Properties

        public CassetteContainer()
        {
            Modules = new ObservableCollection<ModuleBaseViewModel>();
        }
    }
}
