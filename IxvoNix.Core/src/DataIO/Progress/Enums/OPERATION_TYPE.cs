/*
 * Operation kinds: configuration is 0 and labels is 1, each with a Polish text.
 */
using System.ComponentModel;

namespace IxvoNix.Core.DataIO.Progress.Enums
{
    public enum OPERATION_TYPE
    {
        [Description("konfiguracji")]
        CONFIGURATION = 0,
        [Description("tekstów")]
        LABELS = 1
    }
}
