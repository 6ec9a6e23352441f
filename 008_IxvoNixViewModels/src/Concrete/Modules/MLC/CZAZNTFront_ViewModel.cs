namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
    using System.Linq;
    using System.Runtime.CompilerServices;
    using IxvoNix.Core;
    using IxvoNix.Core.ConcreteModels.MGA;
    using IxvoNix.Core.ConcreteModels.MLC;
    using IxvoNix.Core.ConcreteModels.MLG;
    using IxvoNix.Connect;
    using IxvoNix.Connect.Packets;
    using Common.Library;
    using IxvoNix.ViewModels;
    using IxvoNix.ViewModels.Base;
    using IxvoNix.ViewModels.Buffers;
    using IxvoNix.ViewModels.Buffers.Controllers;
    using IxvoNix.ViewModels.Buffers.Helpers;
    using IxvoNix.ViewModels.Buffers.Strategies;
    using IxvoNix.ViewModels.Interfaces;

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
