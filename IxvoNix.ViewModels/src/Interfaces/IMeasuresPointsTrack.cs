/*
 * Refreshable track that also exposes a Points count.
 */
namespace IxvoNix.ViewModels.Interfaces
{
    public interface IMeasuresPointsTrack : IRefreshableTrack
    {
        uint Points { get; }
    }
}
