using IxvoNix.Core.ConcreteModels.MAI_B;
using IxvoNix.ViewModels.Concrete.Modules.MAI_B;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxvoNix.WPF.Views.Modules.MAI_Type_B
{
    /// <summary>
    /// Interaction logic for MAIBView.xaml
    /// </summary>
    public partial class MAIBView : UserControl
    {
        /// <summary>
        /// A reference of the underlined view model of this view.
        /// </summary>
        private TappingPointsConfigurationViewModel _tappingPointsConfigurationViewModel;

        /// <summary>
        /// Initialize a new instance of the <see cref="MAIBView"/> class.
        /// </summary>
        public MAIBView()
        {
            InitializeComponent();

            // Subscribed after InitializeComponent, which creates the named tab item.
            TappingPointsConfigurationView.DataContextChanged += TappingPointsConfigurationView_DataContextChanged;
        }

        private void RangeConfigurationDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled in the preview phase so the range is read before the grid's own Enter
            // handling moves the selection to the next row. Rows that are not a
            // TapRangeConfiguration, such as the new-item placeholder, are ignored.
            if(e.Key == Key.Return && RangeConfigurationDataGrid.SelectedItem is TapRangeConfiguration selectedRange)
            {
                // The view model stays null until the first data context change. Enter is left
                // unhandled, so the grid still processes it.
                _tappingPointsConfigurationViewModel?.PerformAutoRangeFitCommand.Execute(selectedRange);
            }
        }

        /// <summary>
        /// Triggers whenever the underlined view model of this view changes.
        /// </summary>
        private void TappingPointsConfigurationView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A cleared data context is ignored; any other that is not a
            // TappingPointsConfigurationViewModel throws.
            if (e.NewValue == null)
            {
                return;
            }
            _tappingPointsConfigurationViewModel = e.NewValue as TappingPointsConfigurationViewModel ?? throw new ArgumentException("Invalid view model type.");
        }
    }
}
