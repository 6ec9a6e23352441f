using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Library;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.SafetyModules;
using IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT.Other;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT.SafetyModules.Concrete
{
    /// <summary>
    /// Interaction logic for SafetyView.xaml
    /// </summary>
    public partial class _12_SafetyView : UserControl
    {
        /// <summary>
        /// Null until a non-null data context arrives.
        /// </summary>
        IxvoNix.Core.ConfigurationObject _owner;

        public _12_SafetyView()
        {
            InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(SafetyView_DataContextChanged);
        }

        #region Datacontext Changed

        /// <summary>
        /// Owner comes from the nearest enclosing ScrollViewer's view model, not this view's data
        /// context; anything not implementing IReferencesParent throws ArgumentException.
        /// </summary>
        private void SafetyView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A cleared data context keeps the previous owner.
            if (e.NewValue == null)
                return;

            // finding main ScrollViewer and then getting view model from its DataContext
            // Resulting in view model for view (sender param is UserControl right now)

            IReferencesParent parent = VisualHelper.FindParent<System.Windows.Controls.ScrollViewer>(sender as UserControl).DataContext as IReferencesParent ?? throw new ArgumentException("Invalid view model type.");
            _owner = (parent).Parent.ConfObj;
        }

        private void InputOutputBindingView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // checks type of passed object, null target and then set up settings for them

            if (sender is CZAZNTInputOutputBindingBase view
                && view.DataContext != null)
            {
                // Panels get whatever _owner holds now, so this view's own handler must already
                // have run.
                view.Owner = _owner;
            }

        }

        #endregion

    }
}
