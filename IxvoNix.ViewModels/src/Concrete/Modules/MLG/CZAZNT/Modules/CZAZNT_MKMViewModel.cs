
/*
 * Module view model with only a constructor, adding nothing to ModuleBaseViewModel.
 */
namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules
{
    public class CZAZNT_MKMViewModel : IxvoNix.ViewModels.Base.ModuleBaseViewModel
    {
        public CZAZNT_MKMViewModel(IxvoNix.Core.ConfigurationObject representedObj) : base(representedObj)
        {
        }
    }
}
