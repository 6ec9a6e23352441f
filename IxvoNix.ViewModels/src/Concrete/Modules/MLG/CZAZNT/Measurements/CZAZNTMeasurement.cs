using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Measurements
{
    /// <summary>
    /// One measurement of a CZAZ-NT device: its database record, the kind of value shown and the
    /// last value read from the device buffers (frame 4 + Type, float slot Record.Id).
    /// </summary>
    public class CZAZNTMeasurement : ObservableModel
    {
        private float value;

        public MeasurementRecord Record { get; }

        public MEASUREMENT_TYPE Type { get; }

        public string TypeDescription => Type.GetEnumDescription();

        public float Value
        {
            get => value;
            set => SetProperty(ref this.value, value);
        }

        public CZAZNTMeasurement(MeasurementRecord record, MEASUREMENT_TYPE type)
        {
            Record = record ?? throw new System.ArgumentNullException(nameof(record));
            Type = type;
        }

        /// <summary>
        /// The form kept in the settings.
        /// </summary>
        public CZAZNTMeasurementInfo ToInfo() => new CZAZNTMeasurementInfo { Id = Record.Id, Type = Type };

        public bool Matches(CZAZNTMeasurementInfo info) => info != null && info.Id == Record.Id && info.Type == Type;
    }
}
