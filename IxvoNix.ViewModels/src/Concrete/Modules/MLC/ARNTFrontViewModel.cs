/*
 * Front panel view model for an ARNT module. It keeps the inherited LED display and the default
 * button layout, and attaches one buffer observer on the signalization buffer, handled by a
 * front-panel strategy at the LEDM offset. Observer blocking applies first to its own observer
 * components, then passes down to child managers.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
    public class ARNTFrontViewModel : FrontPanelViewModel, IManagesBuffers
    {
        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }

        public ARNTFrontViewModel(ConfigurationObject representedObj) : base(representedObj)
        {
            FunctionButtons = GetButtonLayout();

            BuffersObserver = new BufferObserver(this, (int)DataBufferTypes.BufferB_Signalization);
            BuffersObserver.Strategy = new FrontPanelBufferHandlerStrategy(offset: (int)BufferObserver.PFFrontOffset.LEDM);

            this.AddComponent(BuffersObserver);
        }

        public void DisableAll() => LEDDisplayVM.DisableAll();

        public void ToggleBlockObservers(bool observersBlocked)
        {
            foreach (IObserver component in GetComponents<IObserver>())
                component.ToggleBlock(observersBlocked);

            // Only children that implement IManager receive the flag, so the descent stops along
            // any branch whose child is not one.
            foreach (var child in Children)
                if (child is IManager child_mgr)
                    child_mgr.ToggleBlockObservers(observersBlocked);
        }
    }
}
