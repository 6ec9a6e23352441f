using System;
using System.Collections.Generic;
using System.Linq;
using Common.Library;
using IxvoNix.Core;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Measurements
{
    /// <summary>
    /// Edits which CZAZ-NT measurements are shown and in which order. The changes are made on
    /// copies of the two lists and reach the measurements page and the settings only through
    /// SaveConfiguration, so closing the window without saving discards them.
    /// </summary>
    public class MeasurementConfiguratorViewModel : ViewModelBase
    {
        private readonly CZAZNTMeasurementsSet _target;
        private readonly List<CZAZNTMeasurement> _order;

        public SafeObservableCollection<CZAZNTMeasurement> Available { get; }

        public SafeObservableCollection<CZAZNTMeasurement> Configured { get; }

        public MeasurementConfiguratorViewModel(CZAZNTMeasurementsSet measurements)
        {
            _target = measurements ?? throw new ArgumentNullException(nameof(measurements));

            Available = new SafeObservableCollection<CZAZNTMeasurement>(measurements.Available);
            Configured = new SafeObservableCollection<CZAZNTMeasurement>(measurements.Configured);

            // Measurements taken out of the configured list go back to the available list in this
            // order (record, then kind of value).
            _order = measurements.Available.Concat(measurements.Configured)
                                 .OrderBy(x => x.Record.Id).ThenBy(x => x.Type).ToList();
        }

        public void MoveToConfigured(IEnumerable<CZAZNTMeasurement> measurements)
        {
            foreach (var measurement in (measurements ?? Enumerable.Empty<CZAZNTMeasurement>()).ToArray())
            {
                if (Available.Remove(measurement))
                {
                    Configured.Add(measurement);
                }
            }
        }

        public void MoveFromConfigured(IEnumerable<CZAZNTMeasurement> measurements)
        {
            foreach (var measurement in (measurements ?? Enumerable.Empty<CZAZNTMeasurement>()).ToArray())
            {
                if (Configured.Remove(measurement))
                {
                    int position = _order.IndexOf(measurement);
                    int index = Available.TakeWhile(x => _order.IndexOf(x) < position).Count();
                    Available.Insert(index, measurement);
                }
            }
        }

        public void MoveUpInConfigured(CZAZNTMeasurement measurement)
        {
            int index = measurement == null ? -1 : Configured.IndexOf(measurement);
            if (index > 0)
            {
                Configured.Move(index, index - 1);
            }
        }

        public void MoveDownInConfigured(CZAZNTMeasurement measurement)
        {
            int index = measurement == null ? -1 : Configured.IndexOf(measurement);
            if (index >= 0 && index < Configured.Count - 1)
            {
                Configured.Move(index, index + 1);
            }
        }

        /// <summary>
        /// Hands the edited lists to the measurements page and stores the configured ones, in
        /// order, in the settings file.
        /// </summary>
        public void SaveConfiguration()
        {
            _target.Configured.Clear();
            _target.Configured.AddRange(Configured);
            _target.Available.Clear();
            _target.Available.AddRange(Available);

            if (Settings.Properties != null)
            {
                Settings.Properties.CZAZNTMeasurements = Configured.Select(x => x.ToInfo()).ToArray();
                Settings.Save();
            }
        }
    }
}
