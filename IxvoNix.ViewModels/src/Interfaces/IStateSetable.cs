/*
 * Track that exposes an address, its manager and a nullable set status.
 */
namespace IxvoNix.ViewModels.Interfaces
{
    public interface IStateSetable : ITwoStateTrack
    {
        int Address { get; }
        ITrackStateManager Manager { get; }

        bool? SetStatus { get; set; }
    }
}
