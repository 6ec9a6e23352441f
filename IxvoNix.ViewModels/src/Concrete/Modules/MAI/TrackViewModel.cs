using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MAI
{
    /// <summary>
    /// Track of an MAI input module; BufferActive shows the excitation state read from the buffers.
    /// </summary>
    public class TrackViewModel : TrackViewModelBase<Track>, ITwoStateTrack
    {
        private MAIViewModel parentViewModel;

        public MAIViewModel ParentViewModel
        {
            get => parentViewModel;
            set => SetProperty(ref parentViewModel, value);
        }

        ModuleBaseViewModel IRefreshableTrack.ParentViewModel => ParentViewModel;

        TrackBase IRefreshableTrack.RepresentedTrack => RepresentedTrack;

        public TrackViewModel(Track trackModel) : base(trackModel)
        {
        }
    }
}
