/*
 * Builds view models for the LED groups of a configuration object and writes LED states into them.
 * Groups and their LEDs are wrapped once at construction into arrays, and later bulk updates
 * either switch every LED off or copy states from a flat buffer list.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLC;
using IxvoNix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
    public class LEDDisplayViewModel : ViewModelBase  
    {
        public LedGroupViewModel[] LedGroups { get; }

        public ConfigurationObject ConfObj { get; }
        public ConfigurationObject Parent { get; }

        public LEDDisplayViewModel(IHasLEDs representedObj)
        {
            ConfObj = representedObj as ConfigurationObject ?? throw new ArgumentException("IHasLEDs implementation is not ConfigurationObject");
            Parent = ConfObj.GetHierarchyTop();

            LedGroups = CreateLedGroupsViewModels(representedObj.LEDGroups).ToArray();
        }

        private IEnumerable<LedGroupViewModel> CreateLedGroupsViewModels(IEnumerable<LEDGroup> groups)
        {
            // Groups are numbered from 1, whereas LedGroupViewModel defaults to 0 when no index is
            // given.
            int index = 1;
            foreach (var ledGroup in groups)
                yield return new LedGroupViewModel(this, ledGroup, CreateLedViewModels(ledGroup.LEDs), index++);
        }

        private IEnumerable<LEDViewModel> CreateLedViewModels(IEnumerable<LED> leds)
        {
            foreach (var led in leds)
                yield return new LEDViewModel(led, this);
        }

        public void DisableAll()
        {
            for (int i = 0; i < LedGroups.Length; ++i)
                for (int j = 0; j < LedGroups[i].LEDs.Length; ++j)
                    LedGroups[i].LEDs[j].BufferActive = LED_STATE.OFF;
        }

        /// <summary>
        /// The list is read with a fixed stride of 8 per group, whatever the group's size: group i,
        /// LED j reads data[i * 8 + j], so the third LED of the second group reads data[10]. The
        /// list must reach the last index used.
        /// </summary>
        public void ApplyLEDBufferData(IList<LED_STATE> data)
        {
            for (int i = 0; i < LedGroups.Length; ++i)
                for (int j = 0; j < LedGroups[i].LEDs.Length; ++j)
                    LedGroups[i].LEDs[j].BufferActive = data[i * 8 + j];
        }
    }

    public class LedGroupViewModel : ViewModelBase
    {
        public LEDGroup RepresentedGroup { get; }

        public ViewModelBase Parent { get; }

        public LEDViewModel[] LEDs { get; }

        public int Index { get; }


        public LedGroupViewModel(ViewModelBase _parent, LEDGroup _representedGroup, IEnumerable<LEDViewModel> ledViewModels, int index = 0)
        {
            Index = index;
            Parent = _parent;
            RepresentedGroup = _representedGroup;
            // ToArray runs the lazy LED sequence here, so each LED view model is created once per
            // group.
            LEDs = ledViewModels.ToArray();
        }
    }
} 
