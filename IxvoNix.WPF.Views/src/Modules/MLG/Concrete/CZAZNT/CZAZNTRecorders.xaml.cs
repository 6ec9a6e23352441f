/*
 * Code-behind for a panel of eight recorder checkboxes. On start it packs the checked state of
 * each box into one byte and runs the manual-start command of the CZAZNTRecorderController with
 * that byte. The controller comes from the CZAZNTViewModel set as DataContext. Context-menu items
 * check or uncheck entries of an IBatchCheckable data context, passing the menu item's Tag as a
 * number.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT;
using IxvoNix.ViewModels.Recorders.Controllers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    /// <summary>
    /// Interaction logic for CZAZNTRecorders.xaml
    /// </summary>
    public partial class CZAZNTRecorders : UserControl
    {
        private CZAZNTViewModel _viewModel;
        private CZAZNTRecorderController _controller;
        public CZAZNTRecorders()
        {
            InitializeComponent();
            DataContextChanged += CZAZNTRecorders_DataContextChanged;
        }

        private void CZAZNTRecorders_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext is ignored and keeps the previous view model and controller. Any
            // other value must be a CZAZNTViewModel whose RecorderController is a
            // CZAZNTRecorderController, or an ArgumentException is thrown.
            if (e.NewValue == null)
                return;
            _viewModel = e.NewValue as CZAZNTViewModel ??
                throw new ArgumentException("Invalid view model type");
            _controller = _viewModel.RecorderController as CZAZNTRecorderController ??
                throw new ArgumentException("Invalid controller type.");
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void RecordersStartButton_Click(object sender, RoutedEventArgs e)
        {
            // The byte starts at 0 and each checkbox gets its own bit index, the first recorder at
            // 0 through the eighth at 7, so one byte carries all eight choices. IsChecked == true
            // treats an indeterminate (null) checkbox as unchecked.
            byte bits = 0;
            BitUtils.ToggleBit(ref bits, 0, FirstRecorderCheckBox.IsChecked == true);
            BitUtils.ToggleBit(ref bits, 1, SecondRecorderCheckBox.IsChecked == true);
            BitUtils.ToggleBit(ref bits, 2, ThirdRecorderCheckBox.IsChecked == true);
            BitUtils.ToggleBit(ref bits, 3, FourthRecorderCheckBox.IsChecked == true);
            BitUtils.ToggleBit(ref bits, 4, FifthRecorderCheckBox.IsChecked == true);
            BitUtils.ToggleBit(ref bits, 5, SixthRecorderCheckBox.IsChecked == true);
            BitUtils.ToggleBit(ref bits, 6, SeventhRecorderCheckBox.IsChecked == true);
            BitUtils.ToggleBit(ref bits, 7, EightRecorderCheckBox.IsChecked == true);

            _controller.StartRecorderManuallyCommand.ExecuteAsync(bits);
        }

        private void UncheckAllMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            // The menu's templated parent is taken as a ContentPresenter, and its DataContext
            // decides what gets toggled; only an IBatchCheckable is acted on.
            var itemsControl = menuItem.TemplatedParent as ContentPresenter;
            if(itemsControl.DataContext is IBatchCheckable bathCheckable)
            {
                // A missing Tag means 0. Otherwise the Tag must be a string holding an integer
                // (for example, "2" gives 2), and that number goes to ToggleCheck along with false
                // to uncheck.
                var tag = menuItem.Tag == null ? 0 : int.Parse(menuItem.Tag as string);
                bathCheckable.ToggleCheck(false, tag);
            }
        }
        private void CheckAllMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            var itemsControl = menuItem.TemplatedParent as ContentPresenter;
            if(itemsControl.DataContext is IBatchCheckable bathCheckable)
            {
                // Same as the uncheck handler above, except that it passes true to ToggleCheck.
                var tag = menuItem.Tag == null ? 0 : int.Parse(menuItem.Tag as string);
                bathCheckable.ToggleCheck(true, tag);
            }
        }
    }
}
