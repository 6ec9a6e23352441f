/*
 * Uploads a PLC file from a path or downloads one as a string, selected by file type, with
 * optional long progress reports.
 */
using IxvoNix.Core.Enums;
using System;
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface IPlcController
    {
        Task<bool> UploadAsync(string filepath, PlcFileType type, IProgress<long> progress = null);
        Task<string> DownloadAsync(PlcFileType type, IProgress<long> progress = null);
    }
}
