using IxvoNix.Core.DataIO.Recordings;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxvoNix.Belroto.Strategies.Interfaces
{
    /// <summary>
    /// Loads the recordings kept on a recorder's memory card, given the drive's name.
    /// </summary>
    public interface ISDCardStrategy
    {
        Task<List<Recording>> LoadAsync(string driveName);
    }
}
