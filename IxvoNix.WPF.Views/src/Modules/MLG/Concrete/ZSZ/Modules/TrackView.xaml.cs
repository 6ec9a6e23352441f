/*
 * Does the same duplication display and dialog as the labeless track view, but finds the parent
 * model through the parent view model's ConfObj, which must be a ZSZ_SOLVATIX_Model. The
 * subscribed collection is held in a field, and AttachDuplications moves the handler whenever the
 * track replaces it. Collection changes and replacements both end in DuplicationCollectionChanged,
 * which rewrites the text on the UI thread. The dialog gets every track of the parent model as
 * candidate managers.
 */
using IxvoNix.Core.ConcreteModels.MLG.ZSZ.Modules;
using IxvoNix.Core.Interfaces;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG.ZSZ.Modules;
using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;
using IxvoNix.WPF.Common;
using IxvoNix.WPF.Views.Other;
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.ZSZ.Modules
{
    /// <summary>
    /// Логика взаимодействия для TrackView.xaml
    /// </summary>
    public partial class TrackView
    {
        private SOLVATIXTrackViewModel _viewModel;
        private ZSZ_SOLVATIX_Model _parentConfObj;
        private DuplicationsToStringConverter _converter;
        /// <summary>
        /// The collection currently subscribed to, so its handler can be removed before moving to a
        /// replacement.
        /// </summary>
        private INotifyCollectionChanged _duplications;

        public TrackView()
        {
            InitializeComponent();
            _converter = new DuplicationsToStringConverter();
            DataContextChanged += TrackView_DataContextChanged;
        }

        private void TrackView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }
            _viewModel = e.NewValue as SOLVATIXTrackViewModel ?? throw new ArgumentException("Invalid data context type.");
            // A ParentViewModel of another type throws InvalidCastException from the cast, before
            // the ConfObj check.
            _parentConfObj = ((ModuleBaseViewModel)_viewModel.ParentViewModel).ConfObj as ZSZ_SOLVATIX_Model ??
                             throw new ArgumentException("Invalid parent type.");
            AttachDuplications();
            _viewModel.RepresentedTrack.PropertyChanged += (sender2, e2) =>
            {
                // Refreshes only on a full replacement; item changes arrive through the
                // CollectionChanged handler, which is moved to the current collection.
                if (e2.PropertyName == nameof(_viewModel.RepresentedTrack.LogicalPointDuplications))
                {
                    AttachDuplications();
                    DuplicationCollectionChanged();
                }
            };
            DuplicationCollectionChanged();
        }

        /// <summary>
        /// Detaches from the old collection before attaching to the current one, so repeated calls
        /// leave a single handler subscribed.
        /// </summary>
        private void AttachDuplications()
        {
            // Null only before the first attach.
            if (_duplications != null)
            {
                _duplications.CollectionChanged -= Duplications_CollectionChanged;
            }
            _duplications = _viewModel.RepresentedTrack.LogicalPointDuplications;
            _duplications.CollectionChanged += Duplications_CollectionChanged;
        }

        /// <summary>
        /// Adapts the event signature to the shared refresh method.
        /// </summary>
        private void Duplications_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DuplicationCollectionChanged();
        }

        private void DuplicationCollectionChanged()
        {
            var duplications = _viewModel.RepresentedTrack.LogicalPointDuplications;
            Dispatcher.Invoke(() =>
            {
                NumbersOfLogicPoints.Text = _converter.Convert(duplications, typeof(string), null, CultureInfo.InvariantCulture) as string;
            });
        }

        private void LogicPointButton_Click(object sender, RoutedEventArgs e)
        {
            var owner = _viewModel.RepresentedTrack;
            // Every track of the parent model is passed; nothing here removes owner from the list.
            IUsesLogicPointsDuplication[] otherManagers = _parentConfObj.Tracks.ToArray();
            var view = new LogicalPointsView
            {
                DataContext = new SOLVATIXTrackLogicalPointsViewModel(owner, otherManagers)
            };
            // ShowDialog blocks until the dialog is closed, so the dialog view model is used only
            // within this click.
            view.ShowDialog();
            view.Close();
        }
    }
}
