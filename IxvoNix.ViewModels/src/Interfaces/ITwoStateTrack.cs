/*
 * Refreshable track that adds a three-valued (nullable bool) buffer-active flag.
 */
namespace IxvoNix.ViewModels.Interfaces
{
    public interface ITwoStateTrack : IRefreshableTrack
    {
        bool? BufferActive { get; set; }
    }
}
