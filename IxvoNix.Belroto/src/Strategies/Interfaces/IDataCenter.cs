namespace IxvoNix.Belroto.Strategies.Interfaces
{
    /// <summary>
    /// The strategies of one device type: files, the recorder's memory card and generated data.
    /// </summary>
    public interface IDataCenter
    {
        IFileStrategy FileStrategy { get; }
        ISDCardStrategy SDCardStrategy { get; }
        IGenerator GenerationStrategy { get; }
    }
}
