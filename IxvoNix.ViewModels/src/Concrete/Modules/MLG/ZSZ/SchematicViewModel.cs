using System.Collections.Generic;
using System.Linq;
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.ZSZ
{
    #region Schemat dwubocznego członu ZSZ
    public class ZSZSchematicViewModel : ViewModelBase
    {
        public bool IsSwitch
        {
            get => isSwitch;

            set => SetProperty(ref isSwitch, value);
        }

        public string SchematicHeader
        {
            get => schematicHeader;

            set => SetProperty(ref schematicHeader, value);
        }

        public List<string> SchematicsHeaders { get; set; } = new List<string>
        {
            "2+2 z wyłącznikiem sekcyjnym",
            "2+2 z odłącznikiem sekcyjnym",
            "3+2 z wyłącznikiem sekcyjnym",
            "3+2 z odłącznikiem sekcyjnym",
            "2+3 z wyłącznikiem sekcyjnym",
            "2+3 z odłącznikiem sekcyjnym",
            "3+3 z wyłącznikiem sekcyjnym",
            "3+3 z odłącznikiem sekcyjnym",
            "4+3 z wyłącznikiem sekcyjnym",
            "4+3 z odłącznikiem sekcyjnym",
            "3+4 z wyłącznikiem sekcyjnym",
            "3+4 z odłącznikiem sekcyjnym",
            "4+4 z wyłącznikiem sekcyjnym",
            "4+4 z odłącznikiem sekcyjnym"
        };
        /// <summary>
        /// Flaga określająca czy ZSZ zachowuje się i wygląda jak wyłącznik czy odłącznik
        /// </summary>
        private bool isSwitch;
        /// <summary>
        /// Nagłówek aktualnego schematu
        /// </summary>
        private string schematicHeader;
        /// <summary>
        /// Właściwość konfiguracji ZSZ-a
        /// </summary>
        public ZSZ_MLG ConfObj
        {
            get => confObj;

            set => SetProperty(ref confObj, value);
        }

        public FieldViewModel SwitchCouplerField
        {
            get => switchCouplerField;
            set => SetProperty(ref switchCouplerField, value);
        }
        /// <summary>
        /// Pole konfiguracji ZSZ-a
        /// </summary>
        private ZSZ_MLG confObj;
        /// <summary>
        /// Pole pola łącznika
        /// </summary>
        private FieldViewModel switchCouplerField;

        /// <summary>
        /// Pole kolekcji pól włączonych do sekcji nr1.
        /// </summary> 
        private SafeObservableCollection<FieldViewModel> sectionOneFields;

        /// <summary>
        /// Pole kolekcji pól włączonych do sekcji nr2.
        /// </summary>
        private SafeObservableCollection<FieldViewModel> sectionTwoFields;

        /// <summary>
        /// Pole kolekcji wszystkich pól.
        /// </summary>
        private List<FieldViewModel> AllFieldsOfRepresented;

        /// <summary>
        /// Właściwość kolekcji pól włączonych do sekcji nr1.
        /// </summary>
        public SafeObservableCollection<FieldViewModel> SectionOneFields
        {
            get => sectionOneFields;

            set => SetProperty(ref sectionOneFields, value);
        }

        /// <summary>
        /// Właściwość kolekcji pól włączonych do sekcji nr2.
        /// </summary>
        public SafeObservableCollection<FieldViewModel> SectionTwoFields
        {
            get => sectionTwoFields;

            set => SetProperty(ref sectionTwoFields, value);
        }

        /// <summary>
        /// Lista powiązań schematu ZSZ z jego maską dwubitową, dla pól SectionOne i SectionTwo.
        /// Oznaczenie: (czyŁącznik, maska1, maska2) (true, 7, 48)
        /// </summary>
        private List<(bool, int Mask1, int Mask2)> SchematicsData = new List<(bool, int,int)>()
        {
            (true , 3, 24), // 2+2 ŁącznikEnabled
            (false, 3, 24), // 2+2
            (true , 7, 48), // 3+2 ŁącznikEnabled
            (false, 7, 48), // 3+2 
            (true , 3, 56), // 2+3 ŁącznikEnabled
            (false, 3, 56), // 2+3
            (true , 7, 112), // 3+3 ŁącznikEnabled
            (false, 7, 112), // 3+3
            (true , 15, 224), // 4+3 ŁącznikEnabled
            (false, 15, 224), // 4+3
            (true , 7, 240), // 3+4 ŁącznikEnabled
            (false, 7, 240), // 3+4
            (true , 15, 480), // 4+4 ŁaczńnikEnabled
            (false, 15, 480), // 4+4
        };

        /// <summary>
        /// Konstruktor parametryczny.
        /// </summary>
        /// <param name="viewModel">Model widoku zawierający wszystkie pola.</param>
        public ZSZSchematicViewModel(ZSZViewModel viewModel)
        {
            AllFieldsOfRepresented = viewModel.Fields.ToList();
            ConfObj = viewModel.ConfObj as ZSZ_MLG;
            // Later schematic changes in the configuration rebuild the sections through
            // ChangeSchematic.
            ConfObj.SchematicNumberChanged += (sender, e) => ChangeSchematic(e);

            SectionOneFields = new SafeObservableCollection<FieldViewModel>();
            SectionTwoFields = new SafeObservableCollection<FieldViewModel>();
            // AdditionalFields must hold at least one field. This value is kept only when no valid
            // schematic is chosen.
            SwitchCouplerField = viewModel.AdditionalFields[0];

            // A negative number means no schematic is chosen, so the sections stay empty.
            if (ConfObj.SchematicNumber >= 0)
                ChangeSchematic(ConfObj.SchematicNumber);
        }

        public void ChangeSchematic(int schematicNumber)
        {   
            // The upper bound is tied to the 14 entries in SchematicsData and SchematicsHeaders.
            if (schematicNumber < 0 || schematicNumber > 13) return;

            SectionOneFields.Clear();
            SectionTwoFields.Clear();

            IsSwitch = SchematicsData[schematicNumber].Item1;
            SchematicHeader = SchematicsHeaders[schematicNumber];

            int fieldsBitsLeft = SchematicsData[schematicNumber].Mask1;
            int fieldsBitsRight = SchematicsData[schematicNumber].Mask2;

            // The coupler is worked out from the masks and replaces the field taken from
            // AdditionalFields in the constructor.
            SwitchCouplerField = FindSwitchCouplerField(fieldsBitsLeft, fieldsBitsRight);

            // Section one is filled from the highest bit down, so it draws mirrored toward the
            // coupler. Section two is filled from the lowest bit up.
            for (int i = 31; i >= 0; i--)
                if (fieldsBitsLeft.IsBitSet(i))
                {
                    // If a mask bit points past the available fields, a null entry is added to the
                    // section.
                    FieldViewModel fieldToAdd = AllFieldsOfRepresented.ElementAtOrDefault(i);
                    SectionOneFields.Add(fieldToAdd);
                }

            for (int i = 0; i <= 31; i++)
                if (fieldsBitsRight.IsBitSet(i))
                {
                    FieldViewModel fieldToAdd = AllFieldsOfRepresented.ElementAtOrDefault(i);
                    SectionTwoFields.Add(fieldToAdd);
                }
        }

        private FieldViewModel FindSwitchCouplerField(int fieldsBitsLeft, int fieldsBitsRight)
        {
            //żeby znaleźć łącznik trzeba zaznaczyć wszystkie pola i odjąć te które są w pierwszej i drugiej sekcji
            //negacja sumy (NOR) obu masek
            int NorResult = ~(fieldsBitsLeft | fieldsBitsRight) & int.MaxValue;
            //lowest set bit
            int index = System.Convert.ToInt32(System.Math.Log(NorResult & -NorResult, 2));

            return AllFieldsOfRepresented.ElementAtOrDefault(index);
        }
        private const int BITS_IN_INTEGER = 32;
    }
    #endregion
}
