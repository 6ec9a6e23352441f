using IxvoNix.Core;


namespace IxvoNix.ViewModels.Concrete.Modules.MLG
{
    /// <summary>
    /// Adds nothing to MLGViewModel; all behaviour comes from the base constructor.
    /// </summary>
    public class CZAZNTViewModel : MLGViewModel
    {
        public CZAZNTViewModel(ConfigurationObject representedObj) :
            base(representedObj)
        {

        }
    }
}
