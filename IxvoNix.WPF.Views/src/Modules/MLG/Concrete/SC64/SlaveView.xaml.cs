/*
 * Keeps at most one of six port check boxes checked, and clears the slave setting once the
 * configuration has no clone flag set. A data context change caches the view model and its
 * configuration object, which the unchecked handler then reads. The checked handler unchecks every
 * box except the sender.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.Concrete;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.SC64
{
    /// <summary>
    /// Логика взаимодействия для SlaveView.xaml
    /// </summary>
    public partial class SlaveView : UserControl
    {
        private SC64ViewModel _viewModel;
        private SC64_MLG _confObj;
        private CheckBox[] checkBoxes;

        public SlaveView()
        {
            InitializeComponent();
            DataContextChanged += SlaveView_DataContextChanged;
            // Built after InitializeComponent, since the named check boxes are assigned only there
            // and would be null before it.
            checkBoxes = new[] {Port1Checkbox, Port2Checkbox, Port3Checkbox,
                Port4Checkbox, Port5Checkbox, Port6Checkbox};
        }

        private void SlaveView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A data context of any other type leaves both fields null, so the unchecked handler
            // does nothing.
            _viewModel = e.NewValue as SC64ViewModel;
            _confObj = _viewModel?.ConfObj as SC64_MLG;
        }

        private void PortEnableChecked(object sender, RoutedEventArgs e)
        {
            // disable other ports
            var sourceCheckBox = sender as CheckBox;
            var views = checkBoxes.Where(x => x != sourceCheckBox);
            foreach (var dp in views)
            {
                dp.IsChecked = false;
            }
        }

        private void PortEnableUnchecked(object sender, RoutedEventArgs e)
        {
            // All is true for an empty IsCloneEnabled too, so no flags also clears the slave
            // setting; _viewModel is non-null here because _confObj comes from it.
            if (_confObj != null && _confObj.IsCloneEnabled.All(x => x.Prop == false))
            {
                _viewModel.ChangeIsSlavePropertyValueCommand.Execute(false);
            }
        }
    }
}
