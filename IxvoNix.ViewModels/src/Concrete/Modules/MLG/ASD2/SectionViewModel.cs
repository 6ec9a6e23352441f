/*
 * Holds one ASD2 section together with five byte voltage values for binding. Every property setter
 * goes through SetProperty, and nothing here ties the voltages to the section's data.
 */
using IxvoNix.Core.ConcreteModels.MLG.ASD2;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.ASD2
{
    public class SectionViewModel : ViewModelBase
    {
            private Section representedSection;

            /// <summary>
            /// Each voltage holds 0 to 255 and stays 0 until it is assigned.
            /// </summary>
            private byte mainVoltage;
            private byte posititveVoltage;
            private byte negativeVoltage;

            private byte negativeRessistorVoltage;
            private byte positiveRessistorVoltage;

            /// <summary>
            /// The setter is public, so the section can be swapped after construction without
            /// rebuilding the view model; the voltage values are not reset when that happens.
            /// </summary>
            public Section RepresentedSection
            {
                get => representedSection;
                set => SetProperty(ref representedSection, value);
            }

            public byte MainVoltage
            {
                get => mainVoltage;
                set => SetProperty(ref mainVoltage, value);
            }

            public byte PosititveVoltage
            {
                get => posititveVoltage;
                set => SetProperty(ref posititveVoltage, value);
            }

            public byte NegativeVoltage
            {
                get => negativeVoltage;
                set => SetProperty(ref negativeVoltage, value);
            }

            public byte NegativeRessistorVoltage
            {
                get => negativeRessistorVoltage;
                set => SetProperty(ref negativeRessistorVoltage, value);
            }

            public byte PositiveRessistorVoltage
            {
                get => positiveRessistorVoltage;
                set => SetProperty(ref positiveRessistorVoltage, value);
            }

            /// <summary>
            /// The section is stored through the property, so the SetProperty path runs during
            /// construction too.
            /// </summary>
            public SectionViewModel(Section section)
            {
                RepresentedSection = section;
            }
        } 

}
