/*
 * Shows and edits the logical point duplications of the track in a TrackViewModel data context.
 * When that view model arrives, the view subscribes to the track's duplication collection and to
 * the track itself. It then rebuilds the NumbersOfLogicPoints text through a
 * DuplicationsToStringConverter whenever either one changes. The button opens a modal
 * LogicalPointsView for the track and its parent's logic point managers, attaching a parent to the
 * track first if it has none.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Library;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.Core.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;
using IxvoNix.WPF.Common;
using IxvoNix.WPF.Views.Other;

namespace IxvoNix.WPF.Views.Modules.SOLVATIX
{
    /// <summary>
    /// Interaction logic for ModuleWithLogicPointsTrackView.xaml
    /// </summary>
    public partial class ModuleWithLogicPointsTrackView : UserControl
    {
        private TrackViewModel _viewModel;
        private DuplicationsToStringConverter _converter;      

        public ModuleWithLogicPointsTrackView()
        {
            this.InitializeComponent();
            this._converter = new DuplicationsToStringConverter();
            this.DataContextChanged += this.OnDataContextChanged;
        }
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null data context, set when the control is detached, is ignored. Any other data
            // context that is not a TrackViewModel throws here rather than leaving the view half bound.
            if (e.NewValue == null)
            {
                return;
            }

            this._viewModel = e.NewValue as TrackViewModel ?? throw new ArgumentException("Invalid data context type.");

            var track = this._viewModel.RepresentedTrack;
            var duplications = track.LogicalPointDuplications;
            // The handler is kept in a local so the same delegate instance can later be removed
            // with -= when the collection is replaced; a lambda written again at that point would
            // be a different delegate and would stay attached.
            NotifyCollectionChangedEventHandler collectionHandler = (sender1, e1) => DuplicationCollectionChanged();
            duplications.CollectionChanged += collectionHandler;

            // A whole new collection assigned to the track raises PropertyChanged, not
            // CollectionChanged, so the handler moves to the new collection and the text is
            // refreshed on either path.
            track.PropertyChanged += (sender2, e2) =>
            {
                if (e2.PropertyName == nameof(Track.LogicalPointDuplications))
                {
                    duplications.CollectionChanged -= collectionHandler;
                    duplications = track.LogicalPointDuplications;
                    duplications.CollectionChanged += collectionHandler;
                    DuplicationCollectionChanged();
                }
            };

            DuplicationCollectionChanged();
        }

        private void DuplicationCollectionChanged()
        {
            // Reads the collection through the current view model rather than the captured local,
            // so it always reflects the latest assigned collection; the cast throws if the track
            // exposes a different collection type.
            var dups =
                (SafeObservableCollection<LogicalPointDuplication>)this._viewModel.RepresentedTrack
                    .LogicalPointDuplications;
            // The converter is called directly with the invariant culture instead of through a
            // binding, and its result is used only if it is a string.
            this.NumbersOfLogicPoints.Text =
                this._converter.Convert(dups, typeof(string), null, CultureInfo.InvariantCulture) as string;
        }

        private void LogicPointButton_Click(object sender, RoutedEventArgs e)
        {
            // Reads DataContext here rather than _viewModel.
            var trackViewModel = this.DataContext as TrackViewModel;
            IUsesLogicPointsDuplication track = trackViewModel.RepresentedTrack;
            // A parentless track gets the parent view model's ConfObj as its parent, which changes
            // the track itself, so that the manager lookup below has a parent to query.
            if (track.Parent == null)
            {
                trackViewModel.RepresentedTrack.Parent =
                    trackViewModel.ParentViewModel.ConfObj;
            }
            // ToList takes a snapshot of the managers at the moment the dialog opens.
            var otherManagers = track.Parent.GetLogicPointManagers().ToList();
            var newView = new LogicalPointsView()
            {
                DataContext = new SOLVATIXTrackLogicalPointsViewModel(track, otherManagers)
            };

            // ShowDialog blocks until the user closes the dialog, so Close runs only afterwards.
            newView.ShowDialog();
            newView.Close();
        }
    }
}
