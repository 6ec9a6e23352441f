using System;
using System.Collections.Generic;
using System.Linq;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Measurements
{
    /// <summary>
    /// Measurements page of a CZAZ-NT device. The records come from the database table
    /// CZAZNT_MEASUREMENTS: records whose Source is STATUS or COUNTER are always shown (as
    /// StatusMeasurements and CountersMeasurements), every other record can be chosen in each of
    /// the MEASUREMENT_TYPE forms; the choice is kept in Settings.CZAZNTMeasurements.
    /// </summary>
    public class CZAZNTMeasurementsDisplayViewModel : ViewModelBase
    {
        public const string MEASUREMENTS_TABLE_NAME = "CZAZNT_MEASUREMENTS";
        public const string STATUS_SOURCE = "STATUS";
        public const string COUNTER_SOURCE = "COUNTER";

        public CZAZNTMeasurementsSet Measurements { get; }

        public CZAZNTMeasurement[] StatusMeasurements { get; }

        public CZAZNTMeasurement[] CountersMeasurements { get; }

        public CZAZNTMeasurementsDisplayViewModel()
        {
            var records = IxvoNixDatabaseConnection.Read<MeasurementRecord>(MEASUREMENTS_TABLE_NAME).OrderBy(x => x.Id).ToArray();

            StatusMeasurements = records.Where(x => IsSource(x, STATUS_SOURCE))
                                        .Select(x => new CZAZNTMeasurement(x, MEASUREMENT_TYPE.ABSOLUTE_PRIMARY)).ToArray();
            CountersMeasurements = records.Where(x => IsSource(x, COUNTER_SOURCE))
                                          .Select(x => new CZAZNTMeasurement(x, MEASUREMENT_TYPE.ABSOLUTE_PRIMARY)).ToArray();

            var selectable = records.Where(x => !IsSource(x, STATUS_SOURCE) && !IsSource(x, COUNTER_SOURCE))
                                    .SelectMany(x => Enum.GetValues(typeof(MEASUREMENT_TYPE)).Cast<MEASUREMENT_TYPE>()
                                                         .Select(type => new CZAZNTMeasurement(x, type)))
                                    .ToList();

            Measurements = new CZAZNTMeasurementsSet();
            IEnumerable<CZAZNTMeasurementInfo> chosen = Settings.Properties?.CZAZNTMeasurements ?? Array.Empty<CZAZNTMeasurementInfo>();

            // The configured ones keep the order stored in the settings; unknown entries are dropped.
            foreach (var info in chosen)
            {
                var measurement = selectable.FirstOrDefault(x => x.Matches(info));
                if (measurement != null && !Measurements.Configured.Contains(measurement))
                {
                    Measurements.Configured.Add(measurement);
                }
            }

            foreach (var measurement in selectable.Except(Measurements.Configured))
            {
                Measurements.Available.Add(measurement);
            }
        }

        private static bool IsSource(MeasurementRecord record, string source)
        {
            return string.Equals(record.Source?.Trim(), source, StringComparison.OrdinalIgnoreCase);
        }
    }
}
