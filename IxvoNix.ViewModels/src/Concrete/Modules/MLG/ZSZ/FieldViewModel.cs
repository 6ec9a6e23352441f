using System.Collections.Generic;
using System.Linq;
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Misc;
using IxvoNix.ViewModels.Schematics.Enums;
using IxvoNix.ViewModels.Schematics.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.ZSZ
{
    public class FieldViewModel : ViewModelBase, ISchematicNode
    {
        // Indexy bitów poszczególnych punktów logicznych
        private const int CB_OPEN_POS      = 0;
        /// <summary>
        /// Bit positions within the 16-bit logic word that TranslateBuffers reads. STATUS_POS
        /// shares bit 6 with CB_ONE_BIT_STATE.
        /// </summary>
        private const int CB_CLOSED_POS    = 1;
        private const int CB_TEST_POS      = 2;
        private const int CB_PROJ_ERR_POS  = 3;
        private const int CB_ONE_BIT_STATE = 6;

        private const int UW_POS      = 7;
        private const int IW_POS      = 14;
        private const int SM_POS      = 15;
        private const int COW_1_POS   = 4;
        private const int COW_2_POS   = 5;
        private const int STATUS_POS  = 6;

        #region Pola i właściwości.

        private ZSZViewModel parentViewModel;

        /// <summary>
        /// Pole modelu reprezentowanego przez ViewModel.
        /// </summary>
        private Field representedField;

        /// <summary>
        /// Rekord bindingu punktów logicznych na widoku.
        /// </summary>
        private List<LogicPointBinding> lPBindings;

        /// <summary>
        /// Pole opisu pola na widoku.
        /// </summary>
        private string label;

        private bool isOpen;

        /// <summary>
        /// Pole stanu pola. Używane do sterowania dodatkowymi elementami na widoku (zmiana koloru)
        /// </summary>
        private NODE_STATE state;

        /// <summary>
        /// Pole typu pola. Używane do sterowania dodatkowymi elementami na widoku (zmiana grafiki)
        /// </summary>
        private NODE_TYPE type;

        /// <summary>
        /// Tablica stanów dodatkowych pola.
        /// Poszczególne pozycje:
        ///  { 0 - IW, 1 - UW, 2 - SM, 3 - COW }
        /// </summary>
        private IList<PrimitiveTypeBindingHelper<bool>> additionalStates;

        /// <summary>
        /// Właściwość referencji modelu nadrzędnego
        /// </summary>
        public ZSZViewModel ParentViewModel
        {
            get => parentViewModel;

            set => SetProperty(ref parentViewModel, value);
        }

        /// <inheritdoc cref="representedField"/>
        public Field RepresentedField
        {
            get => representedField;

            set => SetProperty(ref representedField, value);
        }

        /// <inheritdoc cref="lPBindings"/>
        public List<LogicPointBinding> LPBindings
        {
            get => lPBindings;

            set => SetProperty(ref lPBindings, value);
        }

        /// <inheritdoc cref="label"/>
        public string Label
        {
            get => label;

            set => SetProperty(ref label, value);
        }

        /// <summary>
        /// Komenda kopiująca ustawienia bazujące na aktualnej zawartości bloku danych
        /// </summary>
        public RelayCommand CopySettingsCommand { get; }

        /// <summary>
        /// Komenda wklejająca skopiowane ustawienia do bloku danych
        /// </summary>
        public RelayCommand PasteSettingsCommand { get; }

        /// <inheritdoc cref="isOpen"/>
        public bool IsOpen
        {
            get => isOpen;
            set => SetProperty(ref isOpen, value);
        }

        /// <inheritdoc cref="state"/>
        public NODE_STATE State 
        {
            get => state;
            set => SetProperty(ref state, value);
        }

        /// <inheritdoc cref="type"/>
        public NODE_TYPE Type 
        {
            get => type;
            set => SetProperty(ref type, value);
        }

        /// <inheritdoc cref="additionalStates"/>
        public IList<PrimitiveTypeBindingHelper<bool>> AdditionalStates
        {
            get => additionalStates;
            set => SetProperty(ref additionalStates, value);
        }

        #endregion
 
        private static readonly IReadOnlyCollection<LogicPointDefinition> _definitions;

        static FieldViewModel()
        {
            // The definitions are read once per process for all fields. The order in which they
            // come back decides which bit each binding gets.
            _definitions = IxvoNixDatabaseConnection
                .ReadLogicPoints("ZSZ_MLG", LOGIC_POINT_TYPE.ZSZ_FIELD)
                .ToArray();
        }

        /// <summary>
        /// Konstruktor parametryczny.
        /// </summary>
        /// <param name="field">Model reprezentowanego pola.</param>
        public FieldViewModel(Field field)
        {
            RepresentedField = field;

            AdditionalStates = new List<PrimitiveTypeBindingHelper<bool>> 
            {  
                new PrimitiveTypeBindingHelper<bool>(),
                new PrimitiveTypeBindingHelper<bool>(),
                new PrimitiveTypeBindingHelper<bool>(),
                new PrimitiveTypeBindingHelper<bool>(),
            };

            // Each binding takes its label from the definition name. Its position in the list is
            // its bit index in TranslateBuffers.
            LPBindings = _definitions.Select((def, i) => new LogicPointBinding(def, def.Name)).ToList();

            CopySettingsCommand = new RelayCommand(()=> SettingsClipboard.Copy(RepresentedField));
            PasteSettingsCommand = new RelayCommand(()=> SettingsClipboard.Paste(RepresentedField));
        }

        /// <summary>
        /// Metoda translacji bufora na właściwości reprezentacji logicznej
        /// </summary>
        public void TranslateBuffers(ushort logicStates)
        {
            // Assumes the definitions from the database give at least 16 bindings, one per bit of
            // the word. With fewer, indexing throws.
            for (int i = 0; i < 16; i++)
                LPBindings[i].State = logicStates.IsBitSet(i);

            // The single-bit position state is active when closed, so a cleared bit shows the
            // breaker as open. A null State also counts as open.
            IsOpen = !LPBindings[CB_ONE_BIT_STATE].State ?? false;

            var state = IsOpen
                ? NODE_STATE.OPEN
                : NODE_STATE.CLOSE;

            // Ustawienie flagi rozbieżności stanów (sygnału błędu na schemacie)
            if (LPBindings[CB_PROJ_ERR_POS].State ?? false)
                state = NODE_STATE.MAPPING_ERROR;

            // Ustawienie stanu Test, o najwyższym priorytecie
            if (LPBindings[CB_TEST_POS].State ?? false)
                state = NODE_STATE.TEST;

            State = state;

            // Stany dodatkowe (IW, UW, SM, COW)
            AdditionalStates[0].Prop = LPBindings[IW_POS].State ?? false;
            AdditionalStates[1].Prop = LPBindings[UW_POS].State ?? false;
            AdditionalStates[2].Prop = LPBindings[SM_POS].State ?? false;
            // COW is shown only when both of its bits are set.
            AdditionalStates[3].Prop = (LPBindings[COW_1_POS].State ?? false) && (LPBindings[COW_2_POS].State ?? false);
        }
    }
}
