/*
 * Supplies child input/output binding controls with a shared configuration object. On a new data
 * context, the view reads Parent.ConfObj from the IReferencesParent view model of its nearest
 * ScrollViewer ancestor and caches it. Each child copies the cached object into its Owner whenever
 * the child's data context changes.
 */
using IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT.Other;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.SafetyModules;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT.SafetyModules.Concrete
{
    /// <summary>
    /// Interaction logic for _42_SafetyView.xaml
    /// </summary>
    public partial class _42_SafetyView : UserControl
    {
        private Core.ConfigurationObject _owner;
    
        public _42_SafetyView()
        {
            InitializeComponent();

            DataContextChanged += SafetyView_DataContextChanged;
        }

        private void SafetyView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null data context returns early, so the earlier cached object stays in _owner.
            if (e.NewValue == null)
            {
                return;
            }

            var sv = global::Common.Library.VisualHelper.FindParent<ScrollViewer>(sender as UserControl).DataContext as IReferencesParent ?? throw new System.ArgumentException("Invalid view model type.");

            _owner = sv.Parent.ConfObj;
        }

        private void InputOutputBindingView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as CZAZNTInputOutputBindingBase;

            // When a child's context is cleared, its Owner is kept. A child whose context is set
            // before this view's handler runs gets a null Owner, because _owner starts out null.
            if (control != null && control.DataContext != null)
            {
                control.Owner = _owner;
            }
        }
    }
}
