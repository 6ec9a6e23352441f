/*
 * Implemented by objects that carry an address, an ID and names and can list their tracks.
 */
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels
{
    public interface IHasTracks
    {        
        byte Address { get; }

        int ID { get; }

        string Header { get; }

        string Name { get;  }

        List<TrackBase> GetTracks();
    }    
}
