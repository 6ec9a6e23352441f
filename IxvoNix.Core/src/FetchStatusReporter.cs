/*
 * Tracks progress while configuration is fetched from a device tree and turns it into percentage
 * status messages for Reporter. The total is fixed at construction, either counted from a
 * ConfigurationObject and its children or given directly. Each BUSY report advances the count by
 * one unit. Each ERROR for a ConfigurationObject advances it by that object's full count, so the
 * percentage still moves past a failed object. NORMAL and ERROR messages are passed on unchanged.
 */
using IxvoNix.Core.Data;
using IxvoNix.Core.StatusReporter.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core
{
    public class FetchStatusReporter : IProgressReporter
    {
        private int CompletePages;
        private int CurrentPages;
        public FetchStatusReporter(ConfigurationObject confObj, bool Single)
        {
            // Total work counts configuration half pages plus labels, for the object and, unless
            // Single, each child that is not OFFLINE.
            this.CompletePages = confObj.NumConfigurationHalfPages + confObj.LabelCount;
            List<ConfigurationObject> onProject = confObj.Children.Where(x => x.State != DEVICE_STATE.OFFLINE).ToList();
            if (!Single && onProject.Count>0)
            {
                foreach (ConfigurationObject child in onProject)
                {
                    this.CompletePages += child.NumConfigurationHalfPages + child.LabelCount;
                }
            }
            this.CurrentPages = 0;
        }

        public FetchStatusReporter(int pages)
        {
            this.CompletePages = pages;
            this.CurrentPages = 0;
        }

        private double GetPercent()
        {
            // Example: with 8 total units, 2 BUSY reports give 25. The cap keeps the shown value
            // at 100 when reports exceed the expected total.
            return Math.Min(100, ((double)this.CurrentPages / this.CompletePages) * 100);
        }
        public void Report(object obj, APPLICATION_STATUS status, string message)
        {
            switch (status)
            {
                case APPLICATION_STATUS.NORMAL:
                    Reporter.Status(status, message);
                    break;
                case APPLICATION_STATUS.BUSY:
                    this.CurrentPages++;
                    // The "0" format rounds to a whole number, so 37.5 is shown as 38.
                    Reporter.Status(APPLICATION_STATUS.BUSY, UserMessages.FetchingModuleConfigurationPercent + " " + this.GetPercent().ToString("0") + "%");
                    break;
                case APPLICATION_STATUS.ERROR:
                    if (obj is ConfigurationObject ob)
                    {
                        // Skips all of the failed object's remaining units at once, so later BUSY
                        // reports still lead towards 100.
                        this.CurrentPages += ob.LabelCount + ob.NumConfigurationHalfPages;
                    }
                    Reporter.Status(status, message);
                    break;
                default:
                    // Any status other than the three handled above is rejected with an exception.
                    throw new ArgumentException("Invalid status");
            }
        }

        public void ReportLog(LOG_ENTRY_TYPE type, string message)
        {
        }

        public void ReportProgress(APPLICATION_STATUS type, string message)
        {
            Report(this, type, message);
        }

    }
}
