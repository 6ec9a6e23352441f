using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MAI_B;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MAI_B
{
    /// <summary>
    /// Track of an MAI type B module: the signed current value (buffer page 0) and the number of
    /// measurement points (page 1); BufferActive is set while the current is above zero.
    /// </summary>
    public class TrackViewModel : TrackViewModelBase<Track>, ITwoStateTrack, IMeasuresPointsTrack
    {
        private MAI_B_ViewModel parentViewModel;
        private short currentValue;
        private uint points;

        public MAI_B_ViewModel ParentViewModel
        {
            get => parentViewModel;
            set => SetProperty(ref parentViewModel, value);
        }

        ModuleBaseViewModel IRefreshableTrack.ParentViewModel => ParentViewModel;

        TrackBase IRefreshableTrack.RepresentedTrack => RepresentedTrack;

        public short CurrentValue
        {
            get => currentValue;
            set => SetProperty(ref currentValue, value);
        }

        public uint Points
        {
            get => points;
            set => SetProperty(ref points, value);
        }

        public TrackViewModel(Track trackModel) : base(trackModel)
        {
        }
    }
}
