/*
 * Whole-hour UTC offsets from -12 to +14 with no explicit values, so each member's number is its
 * offset plus 12: UTC_NEGATIVE_12 is 0, UTC is 12 and UTC_POSITIVE_14 is 26.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    /// <summary>
    /// Inserting or removing a member shifts every later number and breaks the offset-plus-12 rule,
    /// so the zones must stay in ascending order with no gaps.
    /// </summary>
    public enum CZAZNT_TIME_ZONE
    {
        [Description("UTC-12:00")]
        UTC_NEGATIVE_12,
        [Description("UTC-11:00")]
        UTC_NEGATIVE_11,
        [Description("UTC-10:00")]
        UTC_NEGATIVE_10,
        [Description("UTC-9:00")]
        UTC_NEGATIVE_9,
        [Description("UTC-8:00")]
        UTC_NEGATIVE_8,
        [Description("UTC-7:00")]
        UTC_NEGATIVE_7,
        [Description("UTC-6:00")]
        UTC_NEGATIVE_6,
        [Description("UTC-5:00")]
        UTC_NEGATIVE_5,
        [Description("UTC-4:00")]
        UTC_NEGATIVE_4,
        [Description("UTC-3:00")]
        UTC_NEGATIVE_3,
        [Description("UTC-2:00")]
        UTC_NEGATIVE_2,
        [Description("UTC-1:00")]
        UTC_NEGATIVE_1,
        /// <summary>
        /// UTC sits at index 12, so subtracting 12 gives the hour offset; for example,
        /// UTC_POSITIVE_2 is 14, and 14 minus 12 gives +2.
        /// </summary>
        [Description("UTC±00:00")]
        UTC,
        [Description("UTC+1:00")]
        UTC_POSITIVE_1,
        [Description("UTC+2:00")]
        UTC_POSITIVE_2,
        [Description("UTC+3:00")]
        UTC_POSITIVE_3,
        [Description("UTC+4:00")]
        UTC_POSITIVE_4,
        [Description("UTC+5:00")]
        UTC_POSITIVE_5,
        [Description("UTC+6:00")]
        UTC_POSITIVE_6,
        [Description("UTC+7:00")]
        UTC_POSITIVE_7,
        [Description("UTC+8:00")]
        UTC_POSITIVE_8,
        [Description("UTC+9:00")]
        UTC_POSITIVE_9,
        [Description("UTC+10:00")]
        UTC_POSITIVE_10,
        [Description("UTC+11:00")]
        UTC_POSITIVE_11,
        [Description("UTC+12:00")]
        UTC_POSITIVE_12,
        [Description("UTC+13:00")]
        UTC_POSITIVE_13,
        [Description("UTC+14:00")]
        UTC_POSITIVE_14,
    }
}
