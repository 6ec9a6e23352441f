namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
    using IxvoNix.Core;
    using IxvoNix.ViewModels.Base;

    /// <summary>
    /// ViewModel dedicated to the operations done from the CZAZNT panel
    /// </summary>
    public class CZAZNTFront_ViewModel : ModuleBaseViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CZAZNTFront_ViewModel"/> class
        /// </summary>
        /// <param name="representedObj">The model represented by the ViewModel</param>
        public CZAZNTFront_ViewModel(ConfigurationObject representedObj)
            : base(representedObj)
        {

        }
    }
}
