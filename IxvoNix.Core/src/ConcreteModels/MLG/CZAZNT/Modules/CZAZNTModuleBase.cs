using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.DataIO.IOStrategies;
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules
{
    /// <summary>
    /// Base for these modules; configuration is fetched and written over Modbus and no service
    /// strategy is used.
    /// </summary>
    public class CZAZNTModuleBase : ConfigurationObject
    {
        /// <summary>
        /// The module names sector (54 registers) read at the head of a module's labels group.
        /// </summary>
        protected const int MODULE_NAMES_HALF_PAGES = 7;

        /// <summary>
        /// A label sector holds the labels of 5 tracks in 15 half-pages, 3 per track; the label
        /// text takes the first two.
        /// </summary>
        protected const int LABEL_HALF_PAGES_PER_TRACK = 3;

        private const int LABEL_LINE_LENGTH = 16;

        private ushort status;
        private DateTime softwareVersion;
        private int hardwareVersion;

        public ushort Status { get => status; set => SetProperty(ref status, value); }
        public DateTime SoftwareVersion { get => softwareVersion; set => SetProperty(ref softwareVersion, value); }
        public int HardwareVersion { get => hardwareVersion; set => SetProperty(ref hardwareVersion, value); }

        /// <summary>
        /// The parameterless constructor serves JSON loading and sets none of the strategies.
        /// </summary>
        [JsonConstructor]
        public CZAZNTModuleBase() { }

        public CZAZNTModuleBase(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent)
        {
            FetcherStrategy = new ModbusDeviceConfigurationFetcher();
            WriterStrategy = new ModbusDeviceConfigurationWriter();
            ServiceStrategy = null;
        }

        /// <summary>
        /// Reads the track labels from the labels group that starts at firstLabelHalfPage. The text
        /// is stored with the bytes of each register swapped.
        /// </summary>
        protected static void TranslateTrackLabels(IList<byte[]> raw, IEnumerable<TrackBase> tracks, int firstLabelHalfPage)
        {
            int index = firstLabelHalfPage;
            foreach (var track in tracks)
            {
                if (index + 1 >= raw.Count)
                {
                    return;
                }

                var line1 = ModbusUtils.ReverseByPairs(new ArraySegment<byte>(raw[index], 1, LABEL_LINE_LENGTH));
                var line2 = ModbusUtils.ReverseByPairs(new ArraySegment<byte>(raw[index + 1], 1, LABEL_LINE_LENGTH));
                track.Header = StandardLabelTranslator.Translate(line1, line2, LABEL_LINE_LENGTH, 0);
                index += LABEL_HALF_PAGES_PER_TRACK;
            }
        }

        /// <summary>
        /// Writes the track labels the way TranslateTrackLabels reads them.
        /// </summary>
        protected static void InsertTrackLabels(IList<byte[]> result, IEnumerable<TrackBase> tracks, int firstLabelHalfPage)
        {
            int index = firstLabelHalfPage;
            foreach (var track in tracks)
            {
                if (index + 1 >= result.Count)
                {
                    return;
                }

                var line1 = new byte[LABEL_LINE_LENGTH];
                var line2 = new byte[LABEL_LINE_LENGTH];
                StandardLabelTranslator.TranslateCopy(track.Header, LABEL_LINE_LENGTH, new[] { line1, line2 });
                Array.Copy(ModbusUtils.ReverseByPairs(line1), 0, result[index], 1, LABEL_LINE_LENGTH);
                Array.Copy(ModbusUtils.ReverseByPairs(line2), 0, result[index + 1], 1, LABEL_LINE_LENGTH);
                index += LABEL_HALF_PAGES_PER_TRACK;
            }
        }
    }
}
