/*
 * Plain settable data holder for a default configuration's identifier, version, name, description
 * and path.
 */
namespace IxvoNix.Core.DataIO.FileHandlers
{
    public class DefaultConfigurationInfo : IDefaultConfigurationInfo
    {
        public int Identificator { get; set; }
        public int Version { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Path { get; set; }
    }
}
