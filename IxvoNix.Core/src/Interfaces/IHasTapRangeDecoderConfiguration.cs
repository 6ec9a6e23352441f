/*
 * Observable tap range settings: a collection of range configurations and the byte id of a current
 * measurement track, with change notification.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.MAI_B;
using System.ComponentModel;

namespace IxvoNix.Core.Interfaces
{
    public interface IHasTapRangeDecoderConfiguration : INotifyPropertyChanged
    {
        SafeObservableCollection<TapRangeConfiguration> Ranges { get; }
        byte TapCurrentMeasurementTrackId { get; set; }
    }
}
