/*
 * Edits the tap range settings held by an IMangesTapNumberDecoder manager. Choosing a source track
 * writes that track's byte address into the manager's configuration, or 0 when no track is chosen.
 * The track list is copied once at construction. The range collection is the manager's own, so
 * added ranges go straight into the configuration. The auto-fit command sets a range to a fixed
 * window around the selected track's current Points reading.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.MAI_B;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Interfaces;
using System;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Modules.MAI_B
{
    public class TappingPointsConfigurationViewModel : ViewModelBase
    {
        /// <summary>
        /// Half-width of the auto-fit window, in the same units as Points.
        /// </summary>
        private const int PlusMinusRangeValue = 250;

        private IMeasuresPointsTrack selectedTrack;

        private readonly IMangesTapNumberDecoder _manager;

        public IMeasuresPointsTrack[] AvailableSourceTracks { get; }
        public SafeObservableCollection<TapRangeConfiguration> RangeConfigurationViewModels { get; }

        public IMeasuresPointsTrack SelectedTrack
        {
            get => selectedTrack;
            set
            {
                // The address is committed even when the value is unchanged, so the configuration
                // always matches the last selection.
                SetProperty(ref selectedTrack, value);
                CommitTrackIdChangeToSource(value);
            }
        }

        public ParameterizedRelayCommand<TapRangeConfiguration> PerformAutoRangeFitCommand { get; set; }
        public RelayCommand AddRangeConfigurationCommand { get; }
        public ParameterizedRelayCommand<TapRangeConfiguration> RemoveRangeConfigurationCommand { get; }

        public TappingPointsConfigurationViewModel(IMangesTapNumberDecoder manager)
        {
            _manager = manager;

            AvailableSourceTracks = _manager.SourceTracks.ToArray();
            // This goes through the property, so the first track's address, or 0 with no tracks,
            // is written to the configuration at once, which is why _manager must be assigned
            // above.
            SelectedTrack = _manager.SourceTracks.FirstOrDefault();

            RangeConfigurationViewModels = _manager.Configuration.Ranges;

            PerformAutoRangeFitCommand = new ParameterizedRelayCommand<TapRangeConfiguration>(PerformAutoRangeFit);
            AddRangeConfigurationCommand = new RelayCommand(AddRangeConfiguration);
        }

        private void CommitTrackIdChangeToSource(IMeasuresPointsTrack value)
        {
            //INFO: null is acceptable value, but the NUD or byte cannot be null, so if the value is null, it sets to 0, which means that no track will be used.
            _manager.Configuration.TapCurrentMeasurementTrackId = value != null ? value.RepresentedTrack.Address : (byte) 0;
        }

        private void AddRangeConfiguration()
        {
            // The new Id is one past the largest, so Ids 1, 2, 5 give 6 and gaps are not reused,
            // while an empty list starts at 1.
            int newIndex = (RangeConfigurationViewModels.Count > 0) ? RangeConfigurationViewModels.Max(vm => vm.Id) + 1 : 1;

            RangeConfigurationViewModels.Add(new TapRangeConfiguration()
            {
                Id = newIndex
            });
        }

        private void PerformAutoRangeFit(TapRangeConfiguration target)
        {
            if (target == null) throw new ArgumentNullException("Auto scan target cannot be null.");

            // With no selected track the range is left unchanged and nothing is reported.
            if (SelectedTrack != null)
            {
                SetRangeEdgesFromCurrentValue(target);
            }
        }

        private void SetRangeEdgesFromCurrentValue(TapRangeConfiguration target)
        {
            // The arithmetic is done in double so that subtracting from a small reading cannot
            // wrap around, and the result is limited to 0..65535 before the cast, so Points 100
            // gives lower 0 and upper 350, while Points 65400 gives upper 65535.
            target.RangeLower = (ushort)MathUtils.LimitToRange((double)SelectedTrack.Points - PlusMinusRangeValue, 0, ushort.MaxValue);
            target.RangeUpper = (ushort)MathUtils.LimitToRange((double)SelectedTrack.Points + PlusMinusRangeValue, 0, ushort.MaxValue);
        }
    }
}
