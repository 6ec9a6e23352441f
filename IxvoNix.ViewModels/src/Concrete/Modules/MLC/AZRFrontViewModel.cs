/*
 * Watches the values buffer through a front-panel strategy set to the LEDM offset, and keeps the
 * base panel's LED display and ten-button layout. The constructor creates the observer, gives it
 * its strategy and registers it as a component, and ToggleBlockObservers later finds it again
 * through GetComponents.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
    /// <summary>
    /// Like the ARNT panel, but it reads the values buffer at the LEDM front offset.
    /// </summary>
    public class AZRFrontViewModel : FrontPanelViewModel, IManagesBuffers
    {
        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }

        public AZRFrontViewModel(ConfigurationObject representedObj) : base(representedObj)
        {
            FunctionButtons = GetButtonLayout();

            BuffersObserver = new BufferObserver(this, (int)DataBufferTypes.BufferC_Values);
            BuffersObserver.Strategy = new FrontPanelBufferHandlerStrategy(offset: (int)BufferObserver.PFFrontOffset.LEDM);

            // Without this registration GetComponents would not return the observer, so
            // ToggleBlockObservers could not block it.
            this.AddComponent(BuffersObserver);
        }

        public void DisableAll() => LEDDisplayVM.DisableAll();

        public void ToggleBlockObservers(bool observersBlocked)
        {
            foreach (IObserver component in GetComponents<IObserver>())
                component.ToggleBlock(observersBlocked);

            // Children that are not managers are skipped; each manager child repeats the same two
            // steps, so the flag reaches the whole subtree.
            foreach (var child in Children)
                if (child is IManager child_mgr)
                    child_mgr.ToggleBlockObservers(observersBlocked);
        }
    }
}
