/*
 * Loads and saves recordings by passing each call straight to the standard COMTRADE strategy, with
 * nothing added before or after.
 */
using Common.Library;
using IxvoNix.Core.DataIO.Recordings;
using IxvoNix.Belroto.Strategies.Base;
using IxvoNix.Belroto.Strategies.Models;
using System;
using System.Threading.Tasks;

namespace IxvoNix.Belroto.Strategies.CZAZSZ
{
    /// <summary>
    /// Uses the standard COMTRADE loading and saving without changes.
    /// </summary>
    public class CZAZSZFileStrategy : StandardComtradeStrategy
    {
        public override async Task<Recording> LoadFromFile(string configFilePath, Action<int> progress)
        {
            // Awaiting here means any exception from the base load reaches the caller, and the
            // recording is returned unchanged.
            var recording = await base.LoadFromFile(configFilePath, progress);

            return recording;
        }

        public override async Task<bool> SaveToFile(Recording recording, string configFilePath, Action<int> progress)
        {
            // The base save result and progress callback pass through as they are.
            return await base.SaveToFile(recording, configFilePath, progress);
        }
    }
}
