/*
 * Places modules that manage buffers and have tracks into per-cassette containers of an automation
 * case. Each module's slot comes from its address relative to its cassette, and every cassette
 * spans 64 addresses. The largest local address seen so far is kept so that a reversed layout can
 * count slots from the top end; other modules are ignored.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.Interfaces;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Interfaces;
using IxvoNix.ViewModels.Misc;
using System;
using System.Linq;

namespace IxvoNix.ViewModels.Cases
{
    public sealed class AutomationCaseViewModel : CaseViewModel
    {
        const int ADDRESSES_PER_CASSETTE_AUTOMATION = 64;
        /// <summary>
        /// Largest value of Address minus CaseNumber*64 among the children; it is seeded in the
        /// constructor and raised in OnChildAdded before a slot is computed.
        /// </summary>
        private int _highestAddress = 0;
        private readonly bool _orderReversed;

        public AutomationCaseViewModel(MLGViewModel viewModel, bool orderReversed = false)
        {
            var obj = viewModel.ConfObj as MLGBase;
            _addressesPerCassette = ADDRESSES_PER_CASSETTE_AUTOMATION;
            _orderReversed = orderReversed;
            if (obj.Children.Count > 0)
                _highestAddress = obj.Children.Max(x => x.Address - (x.CaseNumber * _addressesPerCassette));
        }

        public override void OnChildAdded(ModuleBaseViewModel child)
        {
            if (child == null)
                throw new ArgumentException("Module is null!");
            var obj = child.ConfObj;
            if (child is IManagesBuffers && obj is IHasTracks)
            {
                int address = obj.Address;
                int casenum = obj.CaseNumber;
                if (address - casenum * _addressesPerCassette > _highestAddress)
                    _highestAddress = address - casenum * _addressesPerCassette;

                var container = GetContainerOrCreate(casenum);

                int addressesFromPreviousCassetes = casenum * _addressesPerCassette;
                int pos = CalculateNextPosition(address, addressesFromPreviousCassetes);

                // Asked to fill up to pos + 1, the count needed before index pos is written on the
                // next line.
                FillContainerToAddress(container.Modules, pos + 1);

                container.Modules[pos] = child;
                KeepContainersSameLengthAndTrimExceeds();
            }
        }

        private int CalculateNextPosition(int address, int addressesFromPreviousCassetes)
        {
            if (_orderReversed)
            {
                // Mirrors the local address against the highest one: with highest 10, address 67
                // in cassette 1 has local 3 and lands at 10 - 3 - 2 = 5.
                return _highestAddress - (address - addressesFromPreviousCassetes) - 2;
            }
            else
            {
                // Local addresses start at 1, so address 70 in cassette 1 lands at 70 - 64 - 1 =
                // 5.
                return address - addressesFromPreviousCassetes - 1;
            }
        }

        public override void OnCreated(MLGViewModel parent)
        {

        }
    }
}
