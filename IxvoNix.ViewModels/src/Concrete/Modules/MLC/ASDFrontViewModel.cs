/*
 * Front panel view model for an ASD module, set up like the ARNT panel: the default ten-button
 * layout, an LED display over the represented object, and one buffer observer on the signalization
 * buffer using a front-panel strategy at the LEDM offset. ToggleBlockObservers blocks or unblocks
 * its own observer components, then recurses into child managers.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
    public class ASDFrontViewModel : FrontPanelViewModel, IManagesBuffers
    {
        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }

        public ASDFrontViewModel(ConfigurationObject representedObj) : base(representedObj)
        {
            FunctionButtons = GetButtonLayout();

            // Assigning through LEDDisplayVM replaces the display that the base constructor
            // already built from the same object.
            LEDDisplayVM = new LEDDisplayViewModel(representedObj as IHasLEDs);

            BuffersObserver = new BufferObserver(this, (int)DataBufferTypes.BufferB_Signalization);
            BuffersObserver.Strategy = new FrontPanelBufferHandlerStrategy(offset: (int)BufferObserver.PFFrontOffset.LEDM);

            this.AddComponent(BuffersObserver);
        }

        public void DisableAll() => LEDDisplayVM.DisableAll();

        public void ToggleBlockObservers(bool observersBlocked)
        {
            foreach (IObserver component in GetComponents<IObserver>())
                component.ToggleBlock(observersBlocked);

            foreach (var child in Children)
                if (child is IManager child_mgr)
                    child_mgr.ToggleBlockObservers(observersBlocked);
        }
    }
}
