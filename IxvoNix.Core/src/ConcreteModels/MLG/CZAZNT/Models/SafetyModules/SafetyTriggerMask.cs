/*
 * Builds one row of four independent bool switches for a safety module from a
 * SafetyModuleShortInfo, taking its name, its level as text, and an index shifted down by one.
 */
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.HelperModels;
using System;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules
{
    public class SafetyTriggerMask
    {
        public string Description { get; set; } // Nazwa modułu
        public string Level { get; set; } // Poziom

        public int Index { get; set; } // Indeks 

        public PrimitiveTypeBindingHelper<bool> ExcitementEnabled { get; set; } // Pobudzenie
        public PrimitiveTypeBindingHelper<bool> SignalizationEnabled { get; set; } // Sygnalizacja
        public PrimitiveTypeBindingHelper<bool> TurnOffEnabled { get; set; } // Wyłączenie

        public PrimitiveTypeBindingHelper<bool> TripEnabled { get; set; } // Wyzwolenie

        public SafetyTriggerMask(SafetyModuleShortInfo info)
        {
            Description = info.Name;
            Level = info.Level.ToString();
            // The stored index is one less than the source, so an info Index of 5 gives 4.
            Index = info.Index - 1;
            // Each switch gets its own helper instance, so toggling one row never changes another.
            ExcitementEnabled = new PrimitiveTypeBindingHelper<bool>();
            SignalizationEnabled = new PrimitiveTypeBindingHelper<bool>();
            TurnOffEnabled = new PrimitiveTypeBindingHelper<bool>();
            TripEnabled = new PrimitiveTypeBindingHelper<bool>();
        }
    }
}
