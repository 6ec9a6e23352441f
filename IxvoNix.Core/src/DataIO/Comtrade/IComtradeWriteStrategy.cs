/*
 * Turns one recording into the text of a COMTRADE configuration file and the text of its data
 * file.
 */
using IxvoNix.Core.DataIO.Recordings;

namespace IxvoNix.Core.DataIO.Comtrade
{
    public interface IComtradeWriteStrategy
    {
        string CreateConfigurationFileContent(ComtradeRecording recording);
        string CreateDataFileContent(ComtradeRecording recording);
    }
}
