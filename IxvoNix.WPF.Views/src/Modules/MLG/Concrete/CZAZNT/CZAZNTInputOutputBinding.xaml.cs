/*
 * Hands the XAML-created combo boxes and negation checkbox to the base class's protected fields
 * after InitializeComponent creates them, so the base logic can act on them.
 */
using IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT.Other;
using System.Windows.Controls;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    public partial class CZAZNTInputOutputBinding : CZAZNTInputOutputBindingBase
    {
        public CZAZNTInputOutputBinding() : base()
        {
            InitializeComponent();

            _modulesListComboBox = ModulesListComboBox;
            _tracksListComboBox = TracksListComboBox;
            _negationCheckbox = NegationCheckbox;
        }
    }
}
