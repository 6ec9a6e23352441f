using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.DataIO.Recordings
{
    /// <summary>
    /// The recorder entries of a TALMEREN device that belong to one event, taken together. Id numbers
    /// the recording, Time is its trigger moment and DateAndTime the moment of its first sample.
    /// </summary>
    public class TALMERENRecording : Recording
    {
        /// <summary>
        /// Time the recorder keeps before the trigger: 7167 samples at 3200 Hz.
        /// </summary>
        public static readonly TimeSpan PRE_TRIGGER_TIME = TimeSpan.FromSeconds(2.2396875);

        public int Id { get; set; }
        public DateTime Time { get => TriggerTime; set => TriggerTime = value; }
        public DateTime DateAndTime { get => StartTime; set => StartTime = value; }
        public IList<TALMERENSignal> Signals { get; set; } = new List<TALMERENSignal>();

        /// <summary>
        /// The trigger moment is that of the earliest signal.
        /// </summary>
        public static TALMERENRecording Create(int id, IEnumerable<TALMERENSignal> signals)
        {
            if (signals == null)
                throw new ArgumentNullException(nameof(signals));

            var signalsList = signals.ToList();
            var time = signalsList.Count > 0 ? signalsList.Min(x => x.Time) : DateTime.MinValue;
            var dateAndTime = time > DateTime.MinValue + PRE_TRIGGER_TIME ? time - PRE_TRIGGER_TIME : time;

            return new TALMERENRecording()
            {
                Id = id,
                Signals = signalsList,
                DeviceId = id,
                TriggerTime = time,
                StartTime = dateAndTime,
                Header = $"{id} - {time:yyyy.MM.dd HH:mm:ss}",
            };
        }
    }
}
