/*
 * Front panel view model that uses the base button layout and registers a buffer observer driven
 * by the front panel buffer strategy. Disabling resets only the LED display, and observer blocking
 * is applied first to its own observers and then to each child IManager.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
    public class ZSZFrontViewModel : FrontPanelViewModel, IManagesBuffers, IManager
    {
        public BuffersController BuffersController { get; }

        public IBuffersObserver BuffersObserver { get; }

        public ZSZFrontViewModel(ConfigurationObject representedObj)
            : base(representedObj)
        {
            FunctionButtons = GetButtonLayout();

            BuffersObserver = new BufferObserver(this, 2);
            BuffersObserver.Strategy = new FrontPanelBufferHandlerStrategy(0);
            AddComponent<IBuffersObserver>(BuffersObserver);
        }

        public void DisableAll()
        {
            // The LED display is the only part reset here.
            LEDDisplayVM.DisableAll();
        }

        /// <summary>
        /// Toggles IObsevers - on if true, off if false
        /// </summary>
        public void ToggleBlockObservers(bool observersBlocked)
        {
            foreach (var j in GetComponents<IObserver>())
            {
                j.ToggleBlock(observersBlocked);
            }

            // Recursion reaches child managers only; other children are left alone.
            foreach (var i in Children)
            {
                if (i is IManager)
                    (i as IManager).ToggleBlockObservers(observersBlocked);
            }
        }
    }
}
