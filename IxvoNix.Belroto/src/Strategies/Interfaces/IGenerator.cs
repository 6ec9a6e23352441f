using IxvoNix.Core.DataIO.Recordings;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxvoNix.Belroto.Strategies.Interfaces
{
    /// <summary>
    /// Makes test recordings without a device.
    /// </summary>
    public interface IGenerator
    {
        Task<List<Recording>> GenerateData();
    }
}
