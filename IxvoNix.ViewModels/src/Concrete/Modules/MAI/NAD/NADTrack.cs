
/*
 * Enums for calibration progress through two stages, and for a track's operating state.
 */
namespace IxvoNix.ViewModels.Concrete.Modules.MAI.NAD
{
    public enum CalibrationState
    {
        NotCalibrated,
        FirstStage,
        SecondStage,
        Calibrated,
    }
    public enum NAD_TRACK_STATE
    {
        NORMAL,
        DISABLED,
        OVERFLOW,
        ACTIVE
    }
}
