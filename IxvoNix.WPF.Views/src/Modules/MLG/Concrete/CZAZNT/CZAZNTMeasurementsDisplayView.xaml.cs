/*
 * Holds the CZAZNTMeasurementsDisplayViewModel from the DataContext and opens the measurement
 * configurator as a modal window over that view model's Measurements.
 */
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Measurements;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    /// <summary>
    /// Interaction logic for CZAZNTMeasurementsDisplayView.xaml
    /// </summary>
    public partial class CZAZNTMeasurementsDisplayView : UserControl
    {
        private CZAZNTMeasurementsDisplayViewModel _viewModel;
        public CZAZNTMeasurementsDisplayView()
        {
            InitializeComponent();
            DataContextChanged += CZAZNTMeasurementsDisplayView_DataContextChanged;
        }

        private void CZAZNTMeasurementsDisplayView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null or wrongly typed DataContext throws here, so the button handler can rely on
            // _viewModel having been set.
            _viewModel = e.NewValue as CZAZNTMeasurementsDisplayViewModel ??
                throw new ArgumentException("Invvalid view model type for CZAZNTMeasurementsDisplayView");
        }

        private void MeasurementsConfiguratorButton_Click(object sender, RoutedEventArgs e)
        {
            var view = new CZAZNTMeasurementsConfigurationView()
            {
                DataContext = new MeasurementConfiguratorViewModel(_viewModel.Measurements)
            };
            // ShowDialog blocks until the configurator closes. A fresh
            // MeasurementConfiguratorViewModel is built on each click from the current
            // Measurements.
            view.ShowDialog();
        }
    }
}
