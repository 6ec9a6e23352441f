using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;
using IxvoNix.Core.DataIO;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.SafetyModules;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    /// <summary>
    /// Interaction logic for CZAZNTAutomationConfig.xaml
    /// </summary>
    public partial class CZAZNTAutomationConfig : UserControl
    {
        /// <summary>
        /// View model of the control.
        /// </summary>
        private AutomationConfigurationViewModel _viewModel;

        /// <summary>
        /// Configuration object of the parent view model. It is null when that object is not a
        /// CZAZNT_MLG.
        /// </summary>
        private CZAZNT_MLG _czazParent;

        /// <summary>
        /// Main constructor.
        /// </summary>
        public CZAZNTAutomationConfig()
        {
            InitializeComponent();
            // The view model is picked up again on every DataContext change, so the click handlers
            // always use the current one.
            DataContextChanged += ViewDataContextChanged;
        }

        /// <summary>
        /// Get view model attached object.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments containing information about setted object.</param>
        private void ViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other type throws. A null DataContext clears the stored objects. This control must
            // only ever be given an AutomationConfigurationViewModel.
            if (e.NewValue == null)
            {
                _viewModel = null;
                _czazParent = null;
                return;
            }
            _viewModel = e.NewValue as AutomationConfigurationViewModel ?? throw new ArgumentException("Invalid view model type!");
            // The "as" cast yields null rather than throwing when ConfObj is of another type.
            _czazParent = _viewModel.Parent.ConfObj as CZAZNT_MLG;
        }

        /// <summary>
        /// Click event for save safety module button.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments containing information about event.</param>
        private void SaveSafetyModuleClick(object sender, RoutedEventArgs e)
        {
            // A module must be selected before saving. Its function identificator and ident are
            // passed to the save dialog.
            SafetyModuleBase module = _viewModel.Current;
            string functionIdentificator = module.FunctionIdentificator.ToString();
            string moduleIdent = module.Ident;

            string selectedFile;

            // The view model writes the file only when the user confirms the dialog. Cancelling
            // leaves everything unchanged.
            if (FileDialogService.SaveSafetyConfiguration(functionIdentificator, moduleIdent, out selectedFile))
            {
                _viewModel.SaveSafetyModuleConfigurationToFile(selectedFile);
            }
        }

        /// <summary>
        /// Click event for load safety module button.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments containing information about event.</param>
        private void LoadSafetyModuleClick(object sender, RoutedEventArgs e)
        {
            string[] selectedFiles;

            // Several files may be chosen, and all of them are handed to the view model in one
            // call.
            if (FileDialogService.OpenSafetyConfigurations(out selectedFiles))
            {
                _viewModel.LoadSafetyModuleConfigurationFromFile(selectedFiles);
            }
        }
    }
}
