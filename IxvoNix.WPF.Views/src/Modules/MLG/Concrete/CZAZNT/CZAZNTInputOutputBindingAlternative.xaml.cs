/*
 * Wires the generated controls into the shared binding base in the same way as the standard
 * binding view. It also overrides how negation visibility is applied.
 */
using IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT.Other;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    /// <summary>
    /// Interaction logic for CZAZNTInputOutputBindingAlternative.xaml
    /// </summary>
    public partial class CZAZNTInputOutputBindingAlternative : CZAZNTInputOutputBindingBase
    {
        public CZAZNTInputOutputBindingAlternative() : base()
        {
            InitializeComponent();

            _modulesListComboBox = ModulesListComboBox;
            _tracksListComboBox = TracksListComboBox;
            _negationCheckbox = NegationCheckbox;
        }
        /// <summary>
        /// Stores the flag in the base field and collapses the checkbox when hidden, so it takes no
        /// layout space.
        /// </summary>
        protected override void ChangeNegationVisibility(bool isVisible)
        {
            _negationVisible = isVisible;
            _negationCheckbox.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
