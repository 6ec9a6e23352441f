/*
 * A named object with a replaceable observable collection of track signal duplications.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels;

namespace IxvoNix.Core
{
    public interface IUsesTrackDuplication
    {
        string Name { get; }
        string Header { get; }

        SafeObservableCollection<TrackDuplication> TrackSignalDuplications { get; set; }
    }
}
