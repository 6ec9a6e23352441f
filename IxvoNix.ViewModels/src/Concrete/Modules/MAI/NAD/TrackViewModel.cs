/*
 * Holds the per-track readings of a NAD module as bindable properties, with each setter going
 * through SetProperty. The parent NADViewModel fills ParentViewModel when it builds the tracks.
 * The IRefreshableTrack members hand that parent and the represented model out under their base
 * types. The class computes nothing itself: every value, from the currents to the calibration
 * fields, is assigned by other code.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.NAD;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Modules.MAI.NAD
{
    /// <summary>
    /// Track of a NAD measuring module: the values of the 16 buffer pages (averages and actual
    /// values of the secondary and primary quantity, angle, frequency, period, THD, alarms) and the
    /// working values of the automatic calibration.
    /// </summary>
    public class TrackViewModel : TrackViewModelBase<Track>, ITwoStateTrack
    {
        /// <summary>
        /// Fixes the length of Alarms: eight helpers, each starting at false, held in an array that
        /// the getter-only property never replaces.
        /// </summary>
        public const int NUMBER_OF_ALARMS = 8;

        /// <summary>
        /// Set by NADViewModel's constructor right after the track is created.
        /// </summary>
        private NADViewModel parentViewModel;
        /// <summary>
        /// Alternating current values are stored unsigned and direct current values signed, so only
        /// the direct current readings can hold negative numbers.
        /// </summary>
        private ushort altCurrentSecondaryAverage;
        private short dirCurrentSecondaryAverage;
        private ushort altCurrentSecondaryActual;
        private short dirCurrentSecondaryActual;
        private ushort altCurrentPrimaryAverage;
        private short dirCurrentPrimaryAverage;
        private ushort altCurrentPrimaryActual;
        private short dirCurrentPrimaryActual;
        private ushort reserveBufor_1;
        private ushort reserveBufor_2;
        /// <summary>
        /// Radians and degrees are separate fields; setting one leaves the other unchanged.
        /// </summary>
        private double angleRadians;
        private double angleDegrees;
        private double frequency;
        private double period;
        private ushort totalHarmonicDistorsion;
        private int delta;
        /// <summary>
        /// State and the calibration fields start at their defaults until something assigns them.
        /// </summary>
        private NAD_TRACK_STATE state;
        private CalibrationState calibrationState;
        private int increment;
        private int firstBoundary;
        private int secondBoundary;

        public NADViewModel ParentViewModel
        {
            get => parentViewModel;
            set => SetProperty(ref parentViewModel, value);
        }

        /// <summary>
        /// An explicit member, so code holding only an IRefreshableTrack gets the parent as
        /// ModuleBaseViewModel without seeing the NAD type.
        /// </summary>
        ModuleBaseViewModel IRefreshableTrack.ParentViewModel => ParentViewModel;

        /// <summary>
        /// The represented Track is returned as TrackBase through the same interface.
        /// </summary>
        TrackBase IRefreshableTrack.RepresentedTrack => RepresentedTrack;

        public ushort AltCurrentSecondaryAverage { get => altCurrentSecondaryAverage; set => SetProperty(ref altCurrentSecondaryAverage, value); }
        public short DirCurrentSecondaryAverage { get => dirCurrentSecondaryAverage; set => SetProperty(ref dirCurrentSecondaryAverage, value); }
        public ushort AltCurrentSecondaryActual { get => altCurrentSecondaryActual; set => SetProperty(ref altCurrentSecondaryActual, value); }
        public short DirCurrentSecondaryActual { get => dirCurrentSecondaryActual; set => SetProperty(ref dirCurrentSecondaryActual, value); }
        public ushort AltCurrentPrimaryAverage { get => altCurrentPrimaryAverage; set => SetProperty(ref altCurrentPrimaryAverage, value); }
        public short DirCurrentPrimaryAverage { get => dirCurrentPrimaryAverage; set => SetProperty(ref dirCurrentPrimaryAverage, value); }
        public ushort AltCurrentPrimaryActual { get => altCurrentPrimaryActual; set => SetProperty(ref altCurrentPrimaryActual, value); }
        public short DirCurrentPrimaryActual { get => dirCurrentPrimaryActual; set => SetProperty(ref dirCurrentPrimaryActual, value); }
        public ushort ReserveBufor_1 { get => reserveBufor_1; set => SetProperty(ref reserveBufor_1, value); }
        public ushort ReserveBufor_2 { get => reserveBufor_2; set => SetProperty(ref reserveBufor_2, value); }
        public double AngleRadians { get => angleRadians; set => SetProperty(ref angleRadians, value); }
        public double AngleDegrees { get => angleDegrees; set => SetProperty(ref angleDegrees, value); }
        public double Frequency { get => frequency; set => SetProperty(ref frequency, value); }
        public double Period { get => period; set => SetProperty(ref period, value); }
        public ushort TotalHarmonicDistorsion { get => totalHarmonicDistorsion; set => SetProperty(ref totalHarmonicDistorsion, value); }

        /// <summary>
        /// Alarm and information bits of buffer page 16, bit 0 first.
        /// </summary>
        public PrimitiveTypeBindingHelper<bool>[] Alarms { get; } = Enumerable.Range(0, NUMBER_OF_ALARMS).Select(_ => new PrimitiveTypeBindingHelper<bool>(false)).ToArray();

        /// <summary>
        /// Only stored here; no rule in this class ties it to the alarm bits or to Delta.
        /// </summary>
        public NAD_TRACK_STATE State { get => state; set => SetProperty(ref state, value); }

        /// <summary>
        /// Distance of the actual secondary value from the module's reference value.
        /// </summary>
        public int Delta { get => delta; set => SetProperty(ref delta, value); }

        /// <summary>
        /// Per-track calibration values; this class only stores them and assigns none.
        /// </summary>
        public CalibrationState CalibrationState { get => calibrationState; set => SetProperty(ref calibrationState, value); }
        public int Increment { get => increment; set => SetProperty(ref increment, value); }
        public int FirstBoundary { get => firstBoundary; set => SetProperty(ref firstBoundary, value); }
        public int SecondBoundary { get => secondBoundary; set => SetProperty(ref secondBoundary, value); }

        /// <summary>
        /// Everything beyond the model starts at zero, false or the enum default.
        /// </summary>
        public TrackViewModel(Track trackModel) : base(trackModel)
        {
        }
    }
}
