/*
 * Pairs a logic point definition with a two-state track and raises change notifications for both.
 * Track starts as a private placeholder, so it is not null right after construction.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;
using System.ComponentModel;

namespace IxvoNix.ViewModels.Concrete.Other
{
    public class TrackPointBinding : ObservableModel
    {
        private LogicPointDefinition logicPoint;
        public LogicPointDefinition LogicPoint
        {
            get { return logicPoint; }
            set { SetProperty(ref logicPoint, value); }
        }

        private ITwoStateTrack track;
        public ITwoStateTrack Track
        {
            get { return track; }
            set { SetProperty(ref track, value); }
        }

        public TrackPointBinding(LogicPointDefinition logicPoint)
        {
            LogicPoint = logicPoint;
            // The placeholder stands in until a real track is assigned.
            Track = new EmptyTrack();
        }

        private class EmptyTrack : ITwoStateTrack, IRefreshableTrack, INotifyPropertyChanged
        {
            public bool? BufferActive { get; set; }
            public ModuleBaseViewModel ParentViewModel { get; }
            public TrackBase RepresentedTrack { get; }
            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
