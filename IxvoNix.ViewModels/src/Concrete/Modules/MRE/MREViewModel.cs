/*
 * A module view model for MRE that adds nothing to ModuleBaseViewModel.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Concrete.Modules.MRE
{
	public class MREViewModel : ModuleBaseViewModel
	{
		public MREViewModel(ConfigurationObject representedObj) : base(representedObj)
		{
		}
	}
}
