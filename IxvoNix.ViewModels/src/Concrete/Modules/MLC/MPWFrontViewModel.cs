/*
 * Front panel view model that takes its function buttons from the base layout, registers a buffer
 * observer with the front panel buffer strategy and creates an LED display for the represented
 * object. Disabling is handed to that LED display, and observer blocking recurses into child
 * managers.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
    public class MPWFrontViewModel : FrontPanelViewModel, IManagesBuffers, IManager
    {
        public BuffersController BuffersController { get; }

        public IBuffersObserver BuffersObserver { get; }

        public MPWFrontViewModel(ConfigurationObject representedObj)
            :base (representedObj)
        {
            FunctionButtons = GetButtonLayout();

            BuffersObserver = new BufferObserver(this, 2);
            BuffersObserver.Strategy = new FrontPanelBufferHandlerStrategy(0);
            AddComponent<IBuffersObserver>(BuffersObserver);

            // The cast throws InvalidCastException when the represented object does not implement
            // IHasLEDs.
            LEDDisplayVM = new LEDDisplayViewModel((IHasLEDs)representedObj);
        }

        public void DisableAll()
        {
            LEDDisplayVM.DisableAll();
        }

        /// <summary>
        /// Toggles IObsevers - on if true, off if false
        /// </summary>
        public void ToggleBlockObservers(bool observersBlocked)
        {
            // Own observer components are toggled before any child, and children that are not
            // IManager are skipped.
            foreach (var j in GetComponents<IObserver>())
            {
                j.ToggleBlock(observersBlocked);
            }

            foreach (var i in Children)
            {
                if (i is IManager)
                    (i as IManager).ToggleBlockObservers(observersBlocked);
            }
        }
    }
}
