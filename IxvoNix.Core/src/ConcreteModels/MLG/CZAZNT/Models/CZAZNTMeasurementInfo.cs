using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    /// <summary>
    /// One measurement chosen for display, kept in the settings: the Id of its measurement record
    /// and the kind of value shown.
    /// </summary>
    public class CZAZNTMeasurementInfo
    {
        public int Id { get; set; }

        public MEASUREMENT_TYPE Type { get; set; }
    }
}
