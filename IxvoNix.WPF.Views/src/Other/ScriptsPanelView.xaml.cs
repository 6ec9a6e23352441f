/*
 * Keeps a scripts panel's Start, Pause, Stop and Next buttons and its connection chooser in step
 * with a ScriptsViewModel. The view model comes from DataContext when the control loads. After
 * that, its PropertyChanged events decide which controls are enabled.
 */
using IxvoNix.ViewModels.Concrete;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxvoNix.WPF.Views.Other
{
    /// <summary>
    /// Interaction logic for ScriptsPanelView.xaml
    /// </summary>
    public partial class ScriptsPanelView : UserControl
    {
        /// <summary>
        /// The view model whose events are subscribed; each load compares against it so the same
        /// instance is not subscribed twice.
        /// </summary>
        ScriptsViewModel _vm;
        public ScriptsPanelView()
        {
            InitializeComponent();
            // All four buttons stay disabled until the view model reports a ScriptState.
            StartButton.IsEnabled = false;
            PauseButton.IsEnabled = false;
            StopButton.IsEnabled = false;
            NextButton.IsEnabled = false;
            this.Loaded += ScriptsPanelView_Loaded;
        }

        private void ScriptsPanelView_Loaded(object sender, RoutedEventArgs e)
        {
            ScriptsViewModel vm = this.DataContext as ScriptsViewModel;
            // Loaded can fire more than once, and this check keeps the handler from being attached
            // again to a view model already held.
            if(vm != null && _vm != vm)
            {
                _vm = vm;
                _vm.PropertyChanged += _vm_PropertyChanged;
            }
        }

        private void _vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "ScriptState")
            {
                // Each state sets Start, Pause, Stop and Next in that order; RUNNING, for example,
                // enables only Pause and Stop.
                switch (_vm.ScriptState)
                {
                    case Core.DataIO.Scripts.SCRIPT_EXECUTION_STATE.NO_SCRIPT:
                        ChangeButtonsSettings(false, false, false, false);
                        break;
                    case Core.DataIO.Scripts.SCRIPT_EXECUTION_STATE.NOT_STARTED:
                        ChangeButtonsSettings(true, false, false, true);
                        break;
                    case Core.DataIO.Scripts.SCRIPT_EXECUTION_STATE.PAUSED:
                        ChangeButtonsSettings(true, true, false, true);
                        break;
                    case Core.DataIO.Scripts.SCRIPT_EXECUTION_STATE.RUNNING:
                        ChangeButtonsSettings(false, true, true, false);
                        break;
                    case Core.DataIO.Scripts.SCRIPT_EXECUTION_STATE.STOPPED:
                        ChangeButtonsSettings(true, false, false, true);
                        break;
                }
            }
            else if(e.PropertyName == "CurrentScript" )
            {
                // The combo box is enabled when there is no current script (the null-conditional
                // yields null) or when the script has no MediumInfo.
                ConnectionChooserCombobox.IsEnabled = _vm.CurrentScript?.MediumInfo == null;
            }
        }

        private void ChangeButtonsSettings(bool startButtonState, bool pauseButtonState, bool stopButtonState, bool nextButtonState)
        {
            // Invoke runs the updates synchronously on the UI thread, so this works even if
            // PropertyChanged is raised on another thread.
            this.Dispatcher.Invoke(() => 
            {
                StartButton.IsEnabled = startButtonState;
                PauseButton.IsEnabled = pauseButtonState;
                StopButton.IsEnabled = stopButtonState;
                NextButton.IsEnabled = nextButtonState;
            });
            
        }

        private void ScriptInputTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                // Marks the Tab key press as handled so it is not processed further along the
                // event route.
                e.Handled = true;
            }
        }
    }
}
