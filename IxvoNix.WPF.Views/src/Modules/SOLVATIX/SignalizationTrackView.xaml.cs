/*
 * Keeps the checked and enabled states of a signalization track's controls consistent and edits
 * the track's signal duplications. LogicalStateChanged is the central rule pass. It runs on Loaded
 * and again after every power vanish click, and it does nothing while malfunction is checked.
 * While malfunction is checked, MalfunctionClick alone locks the controls. PowerVanishClick
 * rebuilds the track's TrackSignalDuplications from the two power vanish boxes. DuplicationsClick
 * opens a modal duplication editor. Both of these read concreteViewModel, which is set from
 * DataContext.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.Core.Interfaces;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using MPWViewModel = IxvoNix.ViewModels.Concrete.Modules.MPW.MPWViewModel;
using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;
using IxvoNix.WPF.Views.Other;

namespace IxvoNix.WPF.Views.Modules.SOLVATIX
{
    /// <summary>
    /// Interaction logic for SignalizationTrackView.xaml
    /// </summary>
    public partial class SignalizationTrackView : UserControl
    {
        #region Fields

        private TrackViewModel concreteViewModel;

        enum DUPLICATION_MODES { INVALID = -1, TABLE, LOGIC }
        #endregion

        public SignalizationTrackView()
        {
            this.InitializeComponent();

            this.DataContextChanged += this.TrackView_DataContextChanged;
            // Running the rule pass on Loaded brings the initial, data-bound states into line
            // before any user click.
            this.Loaded += this.LogicalStateChanged;
        }


        private void TrackView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A direct cast, so a data context of any other non-null type throws here.
            this.concreteViewModel = (TrackViewModel)this.DataContext;
        }

        public void LogicalStateChanged(object sender, RoutedEventArgs e)
        {
            // When malfunction is checked, MalfunctionClick owns the control states, so the rules
            // below are skipped.
            if (this.MalfunctionCheckBox.IsChecked == true)
            {
                return;
            }

            // Table mode and acoustics mode are exclusive: table mode disables the acoustic
            // options and also clears them.
            if (this.WorkWithTableOfDuplicationRadioButton.IsChecked == true)
            {
                this.LogicDuplicationGroupBox.IsEnabled = true;
                this.WorkWithAcousticsRadioButton.IsChecked = false;
                this.AcousticsGroupBox.IsEnabled = false;
                this.IgnoreAcousticBlockadeCheckBox.IsChecked = false;
                this.IgnoreAcousticBlockadeCheckBox.IsEnabled = false;
                this.SignalizationBlockadeAcousticsCheckBox.IsChecked = false;
                this.SignalizationBlockadeAcousticsCheckBox.IsEnabled = false;
            }
            else
            {
                // Any state other than table mode falls back to acoustics mode, so one of the two
                // radios always ends up checked.
                this.WorkWithAcousticsRadioButton.IsChecked = true;
                this.IgnoreAcousticBlockadeCheckBox.IsEnabled = true;
                this.SignalizationBlockadeAcousticsCheckBox.IsEnabled = true;
                this.AcousticsGroupBox.IsEnabled = true;
                this.WorkWithTableOfDuplicationRadioButton.IsChecked = false;
                this.LogicDuplicationGroupBox.IsEnabled = false;
            }

            // This block runs after the mode block, so it overrides it. For example, with table
            // unchecked and PowerVanish1 checked, the block above checks acoustics, and this block
            // then unchecks it and checks table mode.
            if (this.PowerVanish1CheckBox.IsChecked == true || this.PowerVanish2CheckBox.IsChecked == true)
            {
                this.WorkModeGroupBox.IsEnabled = false;
                this.LogicDuplicationGroupBox.IsEnabled = false;
                this.WorkWithAcousticsRadioButton.IsChecked = false;
                this.SignalizationBlockadeAcousticsCheckBox.IsChecked = false;
                this.IgnoreAcousticBlockadeCheckBox.IsChecked = false;
                this.AcousticsGroupBox.IsEnabled = false;
                this.WorkWithTableOfDuplicationRadioButton.IsChecked = true;
            }
            else
            {
                this.WorkModeGroupBox.IsEnabled = true;

            }

            // A signalization blockade in acoustics implies both ignoring the acoustic blockade
            // and acoustics mode. The earlier blocks clear this box in table mode and under power
            // vanish, so it takes effect only in acoustics mode.
            if (this.SignalizationBlockadeAcousticsCheckBox.IsChecked == true)
            {
                this.IgnoreAcousticBlockadeCheckBox.IsChecked = true;
                this.WorkWithAcousticsRadioButton.IsChecked = true;
            }
        }

        private void MalfunctionClick(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) state counts as unchecked.
            var isChecked = this.MalfunctionCheckBox.IsChecked ?? false;
            // Either way the click resets power vanish and returns to acoustics mode; only the
            // enabled states below depend on the check state.
            this.PowerVanish1CheckBox.IsChecked = false;
            this.PowerVanish2CheckBox.IsChecked = false;
            this.WorkWithAcousticsRadioButton.IsChecked = true;
            this.AcousticsGroupBox.IsEnabled = true;

            // These controls stay disabled while malfunction is checked and are re-enabled when it
            // is cleared.
            this.PowerVanish1CheckBox.IsEnabled = !isChecked;
            this.PowerVanish2CheckBox.IsEnabled = !isChecked;
            this.WorkWithTableOfDuplicationRadioButton.IsEnabled = !isChecked;
            this.LogicDuplicationGroupBox.IsEnabled = !isChecked;
            this.WorkModeGroupBox.IsEnabled = !isChecked;
        }

        private void PowerVanishClick(object sender, RoutedEventArgs e)
        {
            var dp = this.concreteViewModel.RepresentedTrack;
            // The list is emptied on every click and rebuilt from the current checkboxes, so
            // clearing both boxes leaves it empty.
            dp.TrackSignalDuplications.Clear();
            // Entries are added through a DuplicationViewModel built on the same track.
            var viewmodel = new DuplicationViewModel(dp);

            if (this.PowerVanish1CheckBox.IsChecked == true)
            {

                this.WorkWithTableOfDuplicationRadioButton.IsChecked = true;
                // Under an SC64ViewModel grandparent, the address comes from its first
                // MPWViewModel child, or 20 if there is none. Otherwise the fixed address 7 is
                // used, with second argument 3 here but 2 for the second box.
                var parentMLG = concreteViewModel.ParentViewModel.Parent as SC64ViewModel;
                if (parentMLG != null)
                {
                    ModuleBaseViewModel inter = parentMLG.FindChildrenOfType<MPWViewModel>().FirstOrDefault();
                    var addr = inter == null ? 20 : inter.ConfObj.Address;
                    viewmodel.AddTrack(addr, 1);
                }
                else
                {
                    viewmodel.AddTrack(7, 3);
                }
                
            }
            // Both boxes may be checked, which adds one entry for each.
            if (this.PowerVanish2CheckBox.IsChecked == true)
            {
                this.WorkWithTableOfDuplicationRadioButton.IsChecked = true;
                var parentMLG = concreteViewModel.ParentViewModel.Parent as SC64ViewModel;
                if (parentMLG != null)
                {
                    ModuleBaseViewModel inter = parentMLG.FindChildrenOfType<MPWViewModel>().FirstOrDefault();
                    var addr = inter == null ? 20 : inter.ConfObj.Address;
                    viewmodel.AddTrack(addr, 2);
                }
                else
                {
                    viewmodel.AddTrack(7, 2);
                }
            }

            // Reapplies the rules so that the control states follow the new power vanish state;
            // the method does not use its arguments.
            this.LogicalStateChanged(null, null);
        }

        private void DuplicationsClick(object sender, RoutedEventArgs e)
        {
            // Tag passes the parent module's ConfObj to the dialog alongside the duplication view
            // model.
            var newView = new DuplicationView()
            {
                DataContext = new DuplicationViewModel(this.concreteViewModel.RepresentedTrack),
                Tag = this.concreteViewModel.ParentViewModel.ConfObj
            };

            // Blocks until the dialog is closed.
            newView.ShowDialog();
            newView.Close();
        }
    }
}
