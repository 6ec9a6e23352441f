/*
 * Track contract that raises change notification and links to its parent module view model and to
 * the track it represents.
 */
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.Interfaces;
using IxvoNix.ViewModels.Base;
using System.ComponentModel;

namespace IxvoNix.ViewModels.Interfaces
{
    public interface IRefreshableTrack : INotifyPropertyChanged
    {
        ModuleBaseViewModel ParentViewModel { get; }
        TrackBase RepresentedTrack { get; }
    }
}
