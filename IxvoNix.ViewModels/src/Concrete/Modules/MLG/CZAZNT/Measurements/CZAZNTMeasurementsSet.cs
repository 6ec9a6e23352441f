using Common.Library;
using IxvoNix.Core;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Measurements
{
    /// <summary>
    /// The measurements a CZAZ-NT page can show, split into those chosen for display (in display
    /// order) and those still available.
    /// </summary>
    public class CZAZNTMeasurementsSet : ObservableModel
    {
        public SafeObservableCollection<CZAZNTMeasurement> Available { get; } = new SafeObservableCollection<CZAZNTMeasurement>();

        public SafeObservableCollection<CZAZNTMeasurement> Configured { get; } = new SafeObservableCollection<CZAZNTMeasurement>();
    }
}
