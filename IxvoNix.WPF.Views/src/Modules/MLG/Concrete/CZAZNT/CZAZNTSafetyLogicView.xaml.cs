/*
 * Code-behind for the safety-module configuration editor, which forwards clicks and key presses to
 * SafetyModuleConfigurationViewModel. Where input is needed first, it collects it through
 * FileDialogService dialogs or a modal AddSafetyModuleWindow. The view model, and the CZAZNT_MLG
 * configuration object of its parent, are captured when DataContext changes. Except for the Delete
 * key, the handlers assume the view model has been set. A context menu built once in the
 * constructor lists the default configurations for the current module's function identifier, and
 * the chosen entry is routed either to the database command or to the file command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.FileHandlers;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.SafetyModules;
using IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT.SafetyModules;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    /// <summary>
    /// Interaction logic for CZAZNTSafetyLogicView.xaml
    /// </summary>
    public partial class CZAZNTSafetyLogicView : UserControl
    {
        #region Fields
        private SafetyModuleConfigurationViewModel _viewModel;
        /// <summary>
        /// Null when the parent's ConfObj is not a CZAZNT_MLG, because it is assigned with a soft
        /// cast.
        /// </summary>
        private CZAZNT_MLG _czazParent;

        /// <summary>
        /// Created once and refilled on each click of LoadDefaultBorderButton rather than rebuilt.
        /// </summary>
        private ContextMenu _configurationsContextMenu;
        #endregion

        #region Nested classes

        /// <summary>
        /// Item shown by the context menu's template; an entry with null Info stands for the
        /// database default, and any other entry carries the file-based configuration to load.
        /// </summary>
        private class ConfigurationBinding
        {
            public string Header { get; set; }

            public IDefaultConfigurationInfo Info { get; set; }

            public ConfigurationBinding(string header, IDefaultConfigurationInfo info)
            {
                Header = header;
                Info = info;
            }
        }

        #endregion

        #region CTORs

        public CZAZNTSafetyLogicView()
        {
            InitializeComponent();

            DataContextChanged += ViewDataContextChanged;

            // FindResource throws if ContextMenuItemTemplate cannot be resolved, so that resource
            // must be reachable from this control. The menu opens above LoadDefaultBorderButton,
            // shifted up by 2 units.
            _configurationsContextMenu = new ContextMenu
            {
                ItemTemplate = FindResource("ContextMenuItemTemplate") as DataTemplate,
                PlacementTarget = LoadDefaultBorderButton,
                Placement = PlacementMode.Top,
                VerticalOffset = -2
            };
        }

        #endregion

        #region Methods

        private void ViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext, set when the view is unloaded, is ignored; any other DataContext
            // throws rather than leaving a stale view model.
            if (e.NewValue == null)
            {
                return;
            }

            _viewModel = e.NewValue as SafetyModuleConfigurationViewModel
                         ?? throw new ArgumentException("Invalid view model type!");

            // A soft cast, so a parent configuration of another type leaves _czazParent null
            // instead of throwing.
            _czazParent = _viewModel.Parent.ConfObj as CZAZNT_MLG;
        }

        private void AddSafetyModuleClick(object sender, RoutedEventArgs e)
        {
            // A null result leaves the module list untouched.
            SafetyModuleBase newModule = OpenSelectNewModuleDialogAndGetResult();
            if(newModule != null)
            {
                _viewModel.AddNewModule(newModule);
            }
        }

        private void SaveSafetyModuleClick(object sender, RoutedEventArgs e)
        {
            SafetyModuleBase module = _viewModel.Current;
            // Current is dereferenced without a check, so this handler needs a selected module,
            // unlike the load-default handler, which returns early on null.
            string module_id = module.FunctionIdentificator.ToString();
            string module_desc = module.Ident;
            if(FileDialogService.SaveSafetyConfiguration(module_id, module_desc, out string target_file_path))
            {
                _viewModel.SaveSafetyModuleConfigurationToFile(target_file_path);
            }
        }

        private void LoadSafetyModuleClick(object sender, RoutedEventArgs e)
        {
            // This handler accepts several files at once; LoadSafetyModuleAsLevelClick below takes
            // exactly one.
            if(FileDialogService.OpenSafetyConfigurations(out string[] file_paths))
            {
                _viewModel.LoadSafetyModuleConfigurationFromFile(file_paths);
            }
        }

        private void SafetyLogicViewKeyDownHandler(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Delete)
            {
                // The null-conditional call makes Delete a no-op before any view model has been
                // assigned.
                _viewModel?.RemoveModule();
            }
        }

        private SafetyModuleBase OpenSelectNewModuleDialogAndGetResult()
        {
            AddSafetyModuleViewModel dc = new AddSafetyModuleViewModel(_viewModel.GetDefaultConfigurations());
            AddSafetyModuleWindow window = new AddSafetyModuleWindow()
            {
                DataContext = dc
            };
            // ShowDialog blocks until the window closes, so Result is read only after the user has
            // finished in the dialog.
            window.ShowDialog();
            return dc.Result;
        }

        private void LoadSafetyModuleAsLevelClick(object sender, RoutedEventArgs e)
        {
            if(FileDialogService.OpenSafetyConfiguration(out string file_path))
            {
                _viewModel.LoadSafetyModuleConfigurationFromFileAsLevel(file_path);
            }
        }

        private void BasicSafetyModuleView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(sender is FrameworkElement uiElement)
            {
                // Only elements whose DataContext is a module change the selection; other clicks
                // leave Current as it was.
                if(uiElement.DataContext is SafetyModuleBase clickedModule)
                {
                    _viewModel.Current = clickedModule;
                }
            }
        }

        private void LoadDefaultBorderButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(_viewModel.Current == null)
            {
                return;
            }

            int identyfikator = _viewModel.Current.FunctionIdentificator;
            // For example, if Current has identifier 7, only defaults registered for 7 are listed;
            // an empty array skips the menu and loads straight from the database.
            IDefaultConfigurationInfo[] domyslne = _viewModel.GetDefaultConfigurations(identyfikator);
            if(domyslne.Length != 0)
            {
                // Clearing first keeps entries from a previously selected module out of the menu.
                _configurationsContextMenu.Items.Clear();

                // This first entry always leads to the database load, ahead of the file-based
                // entries.
                _configurationsContextMenu.Items.Add(new ConfigurationBinding("Domyślny", null));

                foreach(IDefaultConfigurationInfo info in domyslne)
                {
                    _configurationsContextMenu.Items.Add(new ConfigurationBinding(info.Description, info));
                }

                _configurationsContextMenu.IsOpen = true;
            }
            else
            {
                _viewModel.LoadDefaultConfigurationFromDatabaseCommand.Execute(null);
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if(sender is FrameworkElement uiElement)
            {
                if(uiElement.DataContext is ConfigurationBinding binding)
                {
                    // Null Info means the database entry added first in the menu; any other entry
                    // passes its info to the file command.
                    if(binding.Info == null)
                    {
                        _viewModel.LoadDefaultConfigurationFromDatabaseCommand.Execute(null);
                    }
                    else
                    {
                        _viewModel.LoadDefaultConfigurationFromFileCommand.Execute(binding.Info);
                    }
                }
            }
        }

        #endregion
    }
}
