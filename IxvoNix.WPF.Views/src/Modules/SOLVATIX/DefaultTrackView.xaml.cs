/*
 * Code-behind for a WPF settings panel of one track. It keeps the panel's checkboxes, radio
 * buttons and group boxes consistent with each other, rebuilds the track's power-vanish
 * duplications when those checkboxes are clicked, and opens a modal editor for either table or
 * logic-point duplications. The view model is cached from DataContext and must be set before any
 * click handler runs. The mode field, set by LogicalStateChanged, decides which editor the shared
 * button opens. LogicalStateChanged runs on Loaded and again after each power-vanish click.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;
using IxvoNix.ViewModels.Concrete.Modules.MLG;

using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.Core.Interfaces;

using IxvoNix.WPF.Views.Other;

namespace IxvoNix.WPF.Views.Modules.SOLVATIX
{
    /// <summary>
    /// Interaction logic for DefaultTrackView.xaml
    /// </summary>
    public partial class DefaultTrackView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Selects which duplication editor LogicPointButton_Click opens; INVALID makes that
        /// handler throw.
        /// </summary>
        private enum DUPLICATION_MODES
        {
            INVALID = -1,
            TABLE,
            LOGIC
        }
        /// <summary>
        /// The constructor replaces INVALID with TABLE at once. After that, only
        /// LogicalStateChanged changes it, and that method leaves it untouched while malfunction is
        /// checked.
        /// </summary>
        private DUPLICATION_MODES mode = DUPLICATION_MODES.INVALID;
        public DefaultTrackView()
        {
            InitializeComponent();
            mode = DUPLICATION_MODES.TABLE;
            DataContextChanged += TrackView_DataContextChanged;
            // Running the state logic on Loaded makes the initial enabled states match the values
            // the controls start with.
            Loaded += LogicalStateChanged;
        }

        private TrackViewModel concreteViewModel;

        private void TrackView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A direct cast: a DataContext of another type throws InvalidCastException, while a
            // null DataContext leaves the field null.
            concreteViewModel = (TrackViewModel)DataContext;
        }

        /// <summary>
        /// Reads neither argument, so other methods call it with nulls. The order of the blocks
        /// matters, because later blocks read checkboxes that earlier blocks may have cleared.
        /// </summary>
        public void LogicalStateChanged(object sender, RoutedEventArgs e)
        {
            // While malfunction is checked, the controls keep whatever state MalfunctionClick gave
            // them.
            if(MalfunctionCheckBox.IsChecked == true)
                return;
            // The acoustics group is disabled if any one of these five options is checked.
            if (WorkWithTableOfDuplicationRadioButton.IsChecked == true || SignalizationBlockadeAcousticsCheckBox.IsChecked == true || WorkFromLogicalPointsCheckBox.IsChecked == true || PowerVanish1CheckBox.IsChecked == true || PowerVanish2CheckBox.IsChecked == true)
                AcousticsGroupBox.IsEnabled = false;
            else
                AcousticsGroupBox.IsEnabled = true;

            // Power vanish forces acoustics mode and unchecks the table and logic-point options,
            // so the next block always takes its else branch and sets TABLE mode.
            if (PowerVanish1CheckBox.IsChecked == true || PowerVanish2CheckBox.IsChecked == true)
            {
                WorkModeGroupBox.IsEnabled = false;
                LogicDuplicationGroupBox.IsEnabled = false;
                WorkWithAcousticsRadioButton.IsChecked = true;
                SignalizationBlockadeAcousticsCheckBox.IsChecked = false;
                IgnoreAcousticBlockadeCheckBox.IsChecked = false;
                WorkWithTableOfDuplicationRadioButton.IsChecked = false;
                WorkFromLogicalPointsCheckBox.IsChecked = false;
            } else
            {
                WorkModeGroupBox.IsEnabled = true;
                LogicDuplicationGroupBox.IsEnabled = true;
            }
            // Logic-point work locks the acoustics-related controls and switches the shared button
            // to the logic-point editor.
            if (WorkFromLogicalPointsCheckBox.IsChecked == true)
            {
                FunctionButtonGroup.IsEnabled = false;
                WorkWithAcousticsRadioButton.IsEnabled = false;
                SignalizationBlockadeAcousticsCheckBox.IsEnabled = false;
                IgnoreAcousticBlockadeCheckBox.IsEnabled = false;
                WorkWithTableOfDuplicationRadioButton.IsEnabled = false;
                WorkWithAcousticsRadioButton.IsChecked = true;
                SignalizationBlockadeAcousticsCheckBox.IsChecked = false;
                IgnoreAcousticBlockadeCheckBox.IsChecked = false;
                WorkWithTableOfDuplicationRadioButton.IsChecked = false;
                LogicDuplicationGroupBox.Header = "Logika";
                mode = DUPLICATION_MODES.LOGIC;
                LogicPointButton.Content = "Punkty";
            }
            else
            {
                FunctionButtonGroup.IsEnabled = true;
                WorkWithAcousticsRadioButton.IsEnabled = true;
                SignalizationBlockadeAcousticsCheckBox.IsEnabled = true;
                IgnoreAcousticBlockadeCheckBox.IsEnabled = true;
                WorkWithTableOfDuplicationRadioButton.IsEnabled = true;
                mode = DUPLICATION_MODES.TABLE;
                LogicDuplicationGroupBox.Header = "Powielenia";
                LogicPointButton.Content = "Tabela";
            }
            // Checking signalization blockade also checks ignore-blockade and selects acoustics.
            if(SignalizationBlockadeAcousticsCheckBox.IsChecked == true)
            {
                IgnoreAcousticBlockadeCheckBox.IsChecked = true;
                WorkWithAcousticsRadioButton.IsChecked = true;
            }
        }
        /// <summary>
        /// Rebuilds the track's power-vanish presets from the checkbox states at click time, then
        /// refreshes the control states.
        /// </summary>
        private void PowerVanishClick(object sender, RoutedEventArgs e)
        {
            Track track = concreteViewModel.RepresentedTrack;
            // Existing duplications, table and logic-point, are always cleared first, so each click
            // rebuilds the presets from the current pair of checkboxes. Unchecking both leaves none.
            track.TrackSignalDuplications.Clear();
            track.LogicalPointDuplications.Clear();
            // If neither the table radio nor the logic-point checkbox is checked, nothing is added
            // after the clear.
            if (WorkWithTableOfDuplicationRadioButton.IsChecked == true)
            {
                var duplicationManager = new DuplicationViewModel(track);
                // The AddTrack arguments depend on the parent's parent view model. For SC16 or
                // ATS3 the first checkbox adds (7, 2) and the second adds (7, 1); otherwise they
                // add (20, 0) and (20, 1). Checking both boxes adds two entries.
                if (PowerVanish1CheckBox.IsChecked == true)
                    if (concreteViewModel.ParentViewModel.Parent is SC16ViewModel || concreteViewModel.ParentViewModel.Parent is ATS3ViewModel)
                        duplicationManager.AddTrack(7, 2);
                    else 
                        duplicationManager.AddTrack(20, 0);
                if (PowerVanish2CheckBox.IsChecked == true)
                    if (concreteViewModel.ParentViewModel.Parent is SC16ViewModel || concreteViewModel.ParentViewModel.Parent is ATS3ViewModel)
                        duplicationManager.AddTrack(7, 1);
                    else
                        duplicationManager.AddTrack(20, 1);
            }
            else if (WorkFromLogicalPointsCheckBox.IsChecked == true)
            {
                // In logic-point mode each checked box adds one named logic-point duplication to
                // the track.
                IUsesLogicPointsDuplication t = concreteViewModel.RepresentedTrack;
                var managers = t.Parent.GetLogicPointManagers().ToList();
                var logicalPointsViewModel = new SOLVATIXTrackLogicalPointsViewModel(t, managers);
                if (PowerVanish1CheckBox.IsChecked == true)
                    logicalPointsViewModel.AddLogicPointDuplication("ZANIK_Z1");
                if (PowerVanish2CheckBox.IsChecked == true)
                    logicalPointsViewModel.AddLogicPointDuplication("ZANIK_Z2");
            }
            LogicalStateChanged(null, null);
        }

        private void LogicPointButton_Click(object sender, RoutedEventArgs e)
        {
            // Each branch builds a fresh view model over the track, shows the editor modally, and
            // closes it after ShowDialog returns.
            if (mode == DUPLICATION_MODES.LOGIC)
            {
                IUsesLogicPointsDuplication track = concreteViewModel.RepresentedTrack;
                var managers = track.Parent.GetLogicPointManagers().ToList();
                var logicalPointsView = new LogicalPointsView();
                logicalPointsView.DataContext = new SOLVATIXTrackLogicalPointsViewModel(track, managers);
                logicalPointsView.ShowDialog();
                logicalPointsView.Close();
            }
            else if (mode == DUPLICATION_MODES.TABLE)
            {
                var duplicationView = new DuplicationView();
                duplicationView.DataContext = new DuplicationViewModel(concreteViewModel.RepresentedTrack);
                // The editor receives the parent's ConfObj through Tag, not through its view
                // model.
                duplicationView.Tag = concreteViewModel.ParentViewModel.ConfObj;
                duplicationView.ShowDialog();
                duplicationView.Close();
            }
            else throw new NullReferenceException("Duplication mode of SOLVATIX.Track was invalid");
        }

        private void MalfunctionClick(object sender, RoutedEventArgs e)
        {
            // Setting IsChecked in code does not raise Click, so unchecking the power-vanish boxes
            // here leaves the track's existing duplications in place.
            bool state = MalfunctionCheckBox.IsChecked == true;
            
            PowerVanish1CheckBox.IsChecked = false;
            PowerVanish2CheckBox.IsChecked = false;
            WorkWithAcousticsRadioButton.IsChecked = true;

            // Unchecking malfunction re-enables these controls, but this method does not call
            // LogicalStateChanged itself.
            PowerVanish1CheckBox.IsEnabled = !state;
            PowerVanish2CheckBox.IsEnabled = !state;

            FunctionButtonGroup.IsEnabled = !state;
            WorkWithTableOfDuplicationRadioButton.IsEnabled = !state;
            LogicDuplicationGroupBox.IsEnabled = !state;
        }
    }
}
