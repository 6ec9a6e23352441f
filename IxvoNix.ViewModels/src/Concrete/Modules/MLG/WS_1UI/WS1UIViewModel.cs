/*
 * Provides the WS-1UI module view model. It holds fixed-size arrays of numbered value and status
 * bindings, all starting at zero or false, and registers a buffer observer that uses a WS-1UI
 * strategy. DisableAll forwards to every child that manages buffers.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.WS_1UI;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies.Devices;
using IxvoNix.ViewModels.Interfaces;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.WS_1UI
{
    public class WS1UIViewModel : MLGViewModel, IManagesBuffers
    {
        /// <summary>
        /// Two blocks of 28 give 56 value bindings.
        /// </summary>
        private const int TotalNumberOfValues = (2 * 28);
        /// <summary>
        /// Four blocks of 64 give 256 status bindings.
        /// </summary>
        private const int TotalNumberOfStatuses = (4 * 64);
        private readonly WS_1UI_MLG _concreteConfObj;

        public NamedBinding<uint>[] Values { get; private set; }
        public NamedBinding<bool>[] Statuses { get; private set; }

        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }

        public WS1UIViewModel(ConfigurationObject representedObj) : base(representedObj)
        {
            // The cast reads the base class's ConfObj rather than the parameter; it is null if the
            // object is not a WS_1UI_MLG.
            _concreteConfObj = ConfObj as WS_1UI_MLG;

            // Names are numbered from 1, so index 0 is labelled with number 1 and index 55 with
            // number 56.
            Values = Enumerable.Range(1, TotalNumberOfValues).Select(v => new NamedBinding<uint>($"Wartość {v}", 0)).ToArray();
            Statuses = Enumerable.Range(1, TotalNumberOfStatuses).Select(v => new NamedBinding<bool>($"Status {v}", false)).ToArray();

            BuffersObserver = new BufferObserver(this, 16);
            BuffersObserver.Strategy = new WS1UIBufferHandlerStrategy();

            AddComponent<IBuffersObserver>(BuffersObserver);
        }

        public void DisableAll()
        {
            // Only direct children that implement IManagesBuffers are reached; each one decides
            // what disabling means for itself.
            foreach (var c in this.Children.OfType<IManagesBuffers>())
            {
                c.DisableAll();
            }
        }
    }
}
