using System;
using System.Linq;

using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG.Concrete;

using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLG;


namespace IxvoNix.ViewModels.Misc
{
    public sealed class SignalizationCaseViewModel : CaseViewModel
    {
        private const int ADDRESSES_PER_CASSETTE_SC_64 = 64;
        private readonly bool _isZSCDevice;
        private readonly int _highestAddress; // The highest SC address in this container

        public SignalizationCaseViewModel(MLGViewModel viewModel)
        {
            // Only SC-64 view models are accepted, because the index math relies on 64 addresses
            // per cassette.
            if (!(viewModel is SC64ViewModel))
            {
                throw new ArgumentException("Invalid view model type.");
            }

            SC64_MLG conf = viewModel.ConfObj as SC64_MLG;

            _isZSCDevice = conf.IsZSCDevice;
            // This is the highest address relative to its own cassette, not the raw address.
            // Enumerable.Max throws on an empty Children list, so a configuration with no children
            // cannot be wrapped.
            _highestAddress = conf.Children.Max(x => x.Address - (x.CaseNumber * ADDRESSES_PER_CASSETTE_SC_64));
        }

        public override void OnChildAdded(ModuleBaseViewModel child)
        {
            if (child == null)
            {
                throw new ArgumentException("Module is null!");
            }

            ConfigurationObject obj = child.ConfObj;

            // Only modules that both manage buffers and have tracks are slotted. Other children
            // are ignored without error.
            if (child is IManagesBuffers && obj is IHasTracks)
            {
                int moduleAddress = obj.Address;
                int moduleCaseNumber = obj.CaseNumber;

                CassetteContainer container = GetContainerOrCreate(moduleCaseNumber);

                // Each case number covers 64 addresses, so case 2 starts at address 128.
                int cassetteOffset = moduleCaseNumber * ADDRESSES_PER_CASSETTE_SC_64;

                // Modules are placed in reverse address order within a cassette. With
                // _highestAddress 10, case 1 and address 72, the offset is 64, the relative
                // address is 8, and the index is 10 - 8 - 2 = 0.
                int vmCassetteIndex = (_highestAddress - (moduleAddress - cassetteOffset) - 2);

                // The addresses may have missing devices, meaning the container should be padded.
                this.FillContainerToAddress(container.Modules, vmCassetteIndex + 1);

                container.Modules[vmCassetteIndex] = child;

                // Since we could have SCs in non-ordinal locations, they might not be in one continious
                // cassette. Therefore, lets not assume that the X SC modules are in cassette M, ect.
                this.KeepContainersSameLengthAndTrimExceeds();
            }
        }

        public override void OnCreated(MLGViewModel parent)
        {
        }
    }
}
