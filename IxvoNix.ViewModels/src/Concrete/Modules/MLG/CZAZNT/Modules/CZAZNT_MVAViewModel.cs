/*
 * Reuses CZAZNT_MWEViewModel behaviour unchanged and declares nothing beyond a constructor.
 */
namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules
{
    public class CZAZNT_MVAViewModel : CZAZNT_MWEViewModel 
    {
        public CZAZNT_MVAViewModel(IxvoNix.Core.ConfigurationObject representedObj) : base(representedObj)
        {
        }
    }
}
