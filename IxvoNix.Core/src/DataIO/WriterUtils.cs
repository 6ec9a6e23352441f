/*
 * Picks which translated pages a writer must send. When the device state is CONNECTED every page
 * is returned. Otherwise each page is compared with obj.Basis and returned once, at its first
 * differing byte. Both methods are lazy iterators, so nothing runs until the caller enumerates
 * them.
 */
using System.Collections.Generic;

namespace IxvoNix.Core.DataIO
{
    /// <summary>
    /// Utility methods for ConfigurationObject writers.
    /// </summary>
    public static class WriterUtils
    {
        /// <summary>
        /// Check differences between current configuration state and configuration state on device.
        /// </summary>
        /// <param name="rawData">Translated configuration data to compare.</param>
        public static IEnumerable<PageInfo> GetChanges(ConfigurationObject obj, IReadOnlyList<byte[]> rawData)
        {
            if(obj.State == DEVICE_STATE.CONNECTED)
            {
                for (int i = 0; i < obj.NumConfigurationHalfPages; i++)
                {
                    yield return new PageInfo(i, rawData[i]);
                }
                yield break;
            }

            for(int i = 0; i < obj.NumConfigurationHalfPages; i++)
            {
                // The comparison starts at index 1, so a page that differs only in byte 0 is never
                // written.
                for(int j = 1; j < rawData[i].Length; j++)
                {
                    if(rawData[i][j] != obj.Basis[i][j])
                    {
                        yield return new PageInfo(i, rawData[i]);
                        break;
                    }
                }
            }
        }

        public static IEnumerable<PageInfo> GetLabelChanges(ConfigurationObject obj, List<byte[]> rawData)
        {
            if (obj.State == DEVICE_STATE.CONNECTED)
            {
                for (int i = 0; i < obj.LabelCount; i++)
                {
                    int pageNum = obj.NumConfigurationHalfPages + i;
                    // Labels come after the configuration half-pages in rawData, but PageInfo gets
                    // the label index: with 40 half-pages, label 3 is read from rawData[43] and
                    // returned as page 3.
                    yield return new PageInfo(i, rawData[pageNum]);
                }
                yield break;
            }

            for (int i = 0; i < obj.LabelCount; i++)
            {
                // The first and last byte of each label page are both left out of the comparison.
                for(int j = 1; j < rawData[obj.NumConfigurationHalfPages + i].Length - 1; j++)
                {
                    int loc = obj.NumConfigurationHalfPages + i;
                    if(rawData[loc][j] != obj.Basis[loc][j])
                    {
                        yield return new PageInfo(i, rawData[loc]);
                        break;
                    }
                }
            }
        }
    }
}
