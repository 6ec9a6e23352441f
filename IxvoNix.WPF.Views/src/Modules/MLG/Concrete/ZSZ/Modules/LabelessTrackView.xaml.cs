/*
 * Shows a track's logical point duplications as text and opens a dialog to edit them. A data
 * context change takes the track view model, requires the track's own Parent to be a ZSZ_MLG,
 * subscribes to the duplications collection and to the track's property changes, and fills the
 * text once. Each refresh converts the track's current collection through
 * DuplicationsToStringConverter on the UI thread. The button hands the track and the parent's
 * logic point managers to LogicalPointsView.
 */
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ.Modules.Tracks;
using IxvoNix.ViewModels.Concrete.Modules.MLG.ZSZ.Modules;
using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;
using IxvoNix.WPF.Common;
using IxvoNix.WPF.Views.Other;
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.ZSZ.Modules
{
    /// <summary>
    /// Логика взаимодействия для LabelessTrackView.xaml
    /// </summary>
    public partial class LabelessTrackView
    {
        private ZSZ_MLG _parentConfObj;
        private SOLVATIXTrackViewModel _viewModel;
        private readonly DuplicationsToStringConverter _converter;

        public LabelessTrackView()
        {
            InitializeComponent();
            _converter = new DuplicationsToStringConverter();
            DataContextChanged += TrackView_DataContextChanged;
        }

        private void TrackView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null data context detaches the view; any other data context than SOLVATIXTrackViewModel throws.
            if (e.NewValue == null)
                return;
            _viewModel = e.NewValue as SOLVATIXTrackViewModel ?? throw new ArgumentException("Invalid data context type.");
            // The parent comes from the track model itself, not from the parent view model.
            _parentConfObj = _viewModel.RepresentedTrack.Parent as ZSZ_MLG ??
                             throw new ArgumentException("Invalid parent type.");
            var track = _viewModel.RepresentedTrack;
            var duplicationsCollection = track.LogicalPointDuplications;
            // Kept in a local so the same delegate instance can be removed when the collection is
            // replaced.
            NotifyCollectionChangedEventHandler collectionHandler = (sender1, e1) => DuplicationCollectionChanged();
            duplicationsCollection.CollectionChanged += collectionHandler;
            track.PropertyChanged += (sender2, e2) =>
            {
                // When the whole collection is replaced, the CollectionChanged handler moves to the
                // new collection and the text is refreshed here.
                if (e2.PropertyName == nameof(_viewModel.RepresentedTrack.LogicalPointDuplications))
                {
                    duplicationsCollection.CollectionChanged -= collectionHandler;
                    // Reassigns the captured local, so a later replacement unsubscribes from this
                    // collection rather than the first one.
                    duplicationsCollection = track.LogicalPointDuplications;
                    duplicationsCollection.CollectionChanged += collectionHandler;
                    DuplicationCollectionChanged();
                }
            };
            // Subscribing raises nothing for items already present, so the text is filled once
            // here.
            DuplicationCollectionChanged();
        }

        private void DuplicationCollectionChanged()
        {
            // Reads the track's current collection, not the event sender, so the text matches
            // whatever collection is attached at that moment.
            var duplications = _viewModel.RepresentedTrack.LogicalPointDuplications;
            // Dispatcher.Invoke runs synchronously on the UI thread, so changes raised from
            // another thread can still set the TextBlock.
            Dispatcher.Invoke(() =>
            {
                // Any converter result that is not a string leaves the text null.
                NumbersOfLogicPoints.Text = _converter.Convert(duplications, typeof(string), null, CultureInfo.InvariantCulture) as string;
            });
        }


        private void LogicPointButton_Click(object sender, RoutedEventArgs e)
        {
            var owner = (DataContext as SOLVATIXTrackViewModel)?.RepresentedTrack;
            // Candidates come from every manager of the track's parent, and owner is null if
            // DataContext is not an SOLVATIXTrackViewModel.
            var otherManagers = _parentConfObj.GetLogicPointManagers().ToList();
            // A new dialog view model is built on each click from the track and the candidate
            // managers.
            var view = new LogicalPointsView
            {
                DataContext = new SOLVATIXTrackLogicalPointsViewModel(owner, otherManagers)
            };
            // ShowDialog blocks until the dialog is closed.
            view.ShowDialog();
            view.Close();
        }
    }
}
