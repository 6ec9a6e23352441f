/*
 * Source module codes whose values are ASCII letter codes, such as 'A' giving 65 and 'Z' giving
 * 90, while 0 marks an invalid type.
 */
using System.ComponentModel;

namespace IxvoNix.Core.DataIO.Recordings
{
    public enum SourceModule : int
    {
        [Description("Niepoprawny typ")]
        INVALID = 0,
        [Description("CZAZ-SZ")]
        CZAZSZ = (byte)'Z',
        [Description("Moduł analogowy")]
        ANALOG = (byte)'A',
        [Description("Moduł wejściowy")]
        INPUTS = (byte)'I',
        [Description("Moduł wyjściowy")]
        OUTPUTS = (byte)'O'
    }
}
