/*
 * Keeps a fixed 22-entry byte list, initially all zeros, as buffer state, registers a buffer
 * observer that uses the MGA handler strategy, and passes observer blocking down through child
 * managers.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MGA;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Windows.Data;

namespace IxvoNix.ViewModels.Concrete.Modules.MGA
{
    public class MGAViewModel : ModuleBaseViewModel, IManagesBuffers, IManager
    {
        private List<byte> bufferValues;
        private readonly MGA_Model _concreteConfObj;

        public List<byte> BufferValues
        {
            get { return bufferValues; }
            set
            {
                SetProperty(ref bufferValues, value);
            }
        }

        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }

        public MGAViewModel(ConfigurationObject representedObj)
            : base(representedObj)
        {
            // The as cast leaves the field null, rather than throwing, when ConfObj is not an
            // MGA_Model.
            _concreteConfObj = ConfObj as MGA_Model;
            BuffersObserver = new BufferObserver(this, 1);
            BuffersObserver.Strategy = new MGABufferHandlerStrategy();
            AddComponent<IBuffersObserver>(BuffersObserver);

            var frameContent = new byte[22];

            BufferValues = new List<byte>(frameContent);
            // WPF bindings lock on the given object whenever they access this list from another
            // thread.
            BindingOperations.EnableCollectionSynchronization(BufferValues, new object());
        }

        public void DisableAll()
        {
            // Zeroes every entry in place, so the list keeps its length and the BufferValues
            // setter is not called.
            for (int i = 0; i < BufferValues.Count; i++)
            {
                BufferValues[i] = 0;
            }
        }

        /// <summary>
        /// Toggles IObsevers - on if true, off if false
        /// </summary>
        public void ToggleBlockObservers(bool observersBlocked)
        {
            // Own observer components are switched first, then each child that is an IManager
            // repeats the same walk, so blocking reaches the whole subtree of managers.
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
