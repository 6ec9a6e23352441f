/*
 * Enums for the severity of test-log lines and for each track's state during the general test,
 * from output levels to outcome.
 */
using Common.Library;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.SC64.GeneralTest
{
    public enum LINE_TYPE
    {
        INFO,
        WARNING,
        ERROR,
    }

    public enum TRACK_TEST_STATE
    {
        OUTPUT_LOW,
        OUTPUT_HIGH,
        UNDER_TEST,
        TEST_FAILED,
        TEST_SUCCESSFULL
    }
}
