/*
 * Loads the sector list from the structures table once, at construction, and pairs each entry by
 * position with a write-status binding. Each binding is named after its entry and starts as false,
 * so SectorStatuses[i] always belongs to Indexes[i].
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Service
{
    public class ServiceDataContainer : ObservableModel
    {
        private const string STRUCTURES_TABLE_NAME = "CZAZNT_STRUCTURES";
        public NamedBinding<bool>[] SectorStatuses { get; }
        public SectorIndex[] Indexes { get; }

        public ServiceDataContainer()
        {
            Indexes = IxvoNixDatabaseConnection.Read<SectorIndex>(STRUCTURES_TABLE_NAME).ToArray();

            SectorStatuses = Indexes.Select(indexInfo => new NamedBinding<bool>(indexInfo.Name, false)).ToArray();
        }
    }
}
