/*
 * Recorder controller that exposes the list of recordings and the download progress. Its async
 * commands remove the last file, fetch recording info and download a chosen recording.
 */
using IxvoNix.Core.DataIO.Recordings;
using IxvoNix.ViewModels.Command;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Recorders.Interfaces
{
    public interface IRecorderController
    {
        IList<Recording> RecorderFiles { get; }
        double RecorderDownloadProgress { get; }

        AsyncRelayCommand RemoveLastRecorderFileCommand { get; }
        AsyncRelayCommand DownloadRecordingsInfoCommand { get; }
        ParameterizedAsyncRelayCommand<Recording> DownloadSelectedRecorderFileCommand { get; }
    }
}
