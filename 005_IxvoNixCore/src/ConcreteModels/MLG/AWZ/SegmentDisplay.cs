using IxvoNix.Core.Export.ConfigurationDocs.ConfigurationInteractions;
using IxvoNix.Core.Export.ConfigurationDocs.DataProviders;
using IxvoNix.Core.Export.ConfigurationDocs.DataProviders.Concrete.MLG.SC16;
using IxvoNix.Core.Export.ConfigurationDocs.Management;
using IxvoNix.Core.Export.OtherTypesDataProviders.Concrete;
using IxvoNix.Core.DataIO.EventData;
using IxvoNix.Core.DataIO.Events;

namespace IxvoNix.Core.ConcreteModels.MLG.AWZ
{
    /// <summary>
    /// This type has no members.
    /// </summary>
    public class SegmentDisplay
    {
        public SegmentDisplay()
        {
        }
    }
}
