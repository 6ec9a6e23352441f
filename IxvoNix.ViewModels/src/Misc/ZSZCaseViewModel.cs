/*
 * Places modules that manage buffers and have tracks into cassettes of _addressesPerCassette
 * addresses each, based on their Address and CaseNumber. The MLG parent goes into cassette 0 at
 * its own address. A child goes at its address less the number of double modules before it. A
 * removal leaves filler behind, and after each addition or removal the cassette lengths are evened
 * out again.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.Resolver;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Modules.MWE;
using IxvoNix.ViewModels.Interfaces;
using System;
using System.Linq;
using static Common.Library.MathUtils;

namespace IxvoNix.ViewModels.Misc
{
    public class ZSZCaseViewModel : CaseViewModel
    {
        #region Methods

        public override void OnChildAdded(ModuleBaseViewModel child)
        {
            if (child == null) throw new ArgumentException($"Module is null!");
            ConfigurationObject confObj = child.ConfObj;
            if (!(child is IManagesBuffers) || !(confObj is IHasTracks)) return;

            var moduleAddress = confObj.Address;
            // Address 0 is skipped, so slot positions below count from address 1.
            if (moduleAddress == 0) return;

            // Addresses 1 to 22 map to cassette 0 and 23 to 44 map to cassette 1; if this does not
            // match CaseNumber, the mismatch is logged and the module is not added.
            var targetCase = (moduleAddress - 1) / _addressesPerCassette;
            if (targetCase != confObj.CaseNumber)
            {
                Reporter.LogError($"Could not add module {confObj.Name} to CaseView," +
                    $" because targetCase from " +
                    $"address ({targetCase}) is not equal " +
                    $"targetCase from confObj ({confObj.CaseNumber})");
                return;
            }

            var cassette = GetContainerOrCreate(targetCase);

            var cassetteAdress = targetCase * _addressesPerCassette;
            var doubles = CountDoubleModules(cassette.Modules.Take(moduleAddress - cassetteAdress - 1));
            // Each earlier double module fills two addresses, so the slot moves back one for each
            // double: address 27 in cassette 1 with one double before it gives element 4, which is
            // index 3.
            var fillToElement = moduleAddress - doubles - cassetteAdress;

            FillContainerToAddress(cassette.Modules, fillToElement);
            cassette.Modules[fillToElement - 1] = child;
            KeepContainersSameLengthAndTrimExceeds();
        }

        public override void OnCreated(MLGViewModel parent)
        {
            if (!(parent is IManagesBuffers)) return;
            if (!(parent.ConfObj is IHasTracks confObj)) return;

            // The address comes from the first track's parent, and the parent overwrites whatever
            // is in that slot.
            var parentAdress = confObj.GetTracks().FirstOrDefault().Parent.Address;

            var cass = GetContainerOrCreate(0);

            FillContainerToAddress(cass.Modules, parentAdress);

            cass.Modules[parentAdress - 1] = parent; // not from real structure because MLG is double
        }

        public override void OnChildRemoved(ModuleBaseViewModel child)
        {
            foreach (var container in Cassettes)
            {
                if (container.Modules.Contains(child))
                {
                    int index = container.Modules.IndexOf(child);
                    container.Modules[index] = _fillerModel;
                    // A double module's slot becomes two fillers, which keeps the following
                    // modules at their addresses; only the first cassette holding the child is
                    // changed.
                    if (child.ConfObj.IsDouble) container.Modules.Insert(index, _fillerModel);
                    KeepContainersSameLengthAndTrimExceeds();
                    break;
                }
            }
        }

        #endregion Methods


    }
}
