using IxvoNix.Core.DataIO.Recordings;
using System;
using System.Threading.Tasks;

namespace IxvoNix.Belroto.Strategies.Interfaces
{
    /// <summary>
    /// Saves a recording to and loads one from a configuration file (and its data file beside it),
    /// reporting progress in percent.
    /// </summary>
    public interface IFileStrategy
    {
        Task<bool> SaveToFile(Recording recording, string configFilePath, Action<int> progress);
        Task<Recording> LoadFromFile(string configFilePath, Action<int> progress);
    }
}
