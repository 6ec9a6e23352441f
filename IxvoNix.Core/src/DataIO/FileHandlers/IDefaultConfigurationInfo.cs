/*
 * Describes one stored default configuration by identifier, version, name, description and path.
 */
namespace IxvoNix.Core.DataIO.FileHandlers
{
    public interface IDefaultConfigurationInfo
    {
        int Identificator { get; }
        int Version { get; }
        string Name { get; }
        string Description { get; }
        string Path { get; }
    }
}
