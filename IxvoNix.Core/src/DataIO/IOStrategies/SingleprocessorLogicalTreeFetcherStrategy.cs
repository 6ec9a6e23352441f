/*
 * Builds the logical tree of a single-processor device from one configuration page.
 * FetchLogicalTreeAsync reads configuration page 3 and takes the counts of virtual MWE, SOLVATIX
 * and MAI modules from its first three bytes. It adds that many virtual children, then adds a
 * front panel chosen by the device type. Finally it reassigns parent status, restores order and
 * hands over the connection. A missing reply throws, and so does a device type with no known
 * front.
 */
using Common.Library;

using IxvoNix.Connect.Enums;
using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.Core.ConcreteModels.MLC.Concrete;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.StatusReporter.Interfaces;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.IOStrategies
{
    public class SingleprocessorLogicalTreeFetcherStrategy : ILogicalTreeFetcherStrategy
    {
        private const int NUMBER_OF_FETCH_RETRIES = 4;

        public async Task<MLGBase> FetchLogicalTreeAsync(DataIO.Connection.DeviceConnection conn, CancellationToken ct, IProgressReporter reporter)
        {
            MLGBase device = ConfigurationObjectDatabase.GetDevice(conn.ResolvedID);

            var frame = await FetchLogicConfigPage(conn, ct, reporter);
            var (mweCount, solvatixCount, maiCount) = ExtractNumbersOfVirtualModules(frame);

            // The slots of NumVirtualModules follow the group order that AddModulesToDevice relies
            // on: 0 for MWE, 1 for SOLVATIX and 2 for MAI.
            device.NumVirtualModules[0] = mweCount;
            device.NumVirtualModules[1] = solvatixCount;
            device.NumVirtualModules[2] = maiCount;

            AddModulesToDevice(device);

            byte frontOptions = frame[11];
            AddFrontToDevice(device, frontOptions);

            device.ReassignParentStatus();
            // Both the virtual modules and the front are added before ReassignParentStatus and
            // RestoreOrder run.
            device.RestoreOrder();
            device.ChangeConnection(conn);

            reporter.ReportProgress(APPLICATION_STATUS.NORMAL, "Pobieranie struktury logicznej urządzenia zakończone");

            return device;
        }

        private void AddModulesToDevice(MLGBase device)
        {
            // Addresses start at 1 and run on across all three groups in order: MWE, then SOLVATIX,
            // then MAI.
            byte currentAddress = 1;
            for (int i = 0; i < device.NumVirtualModules.Length; i++)
            {
                for (int j = 0; j < device.NumVirtualModules[i]; j++)
                {
                    ConfigurationObject child = null;
                    switch (i)
                    {
                        case 0:
                            child = ConfigurationObjectDatabase.GetModule<MWE_Model>();
                            break;
                        case 1:
                            child = ConfigurationObjectDatabase.GetModule<SOLVATIX_Model>();
                            break;
                        case 2:
                            child = ConfigurationObjectDatabase.GetModule<MAI_Model>();
                            break;
                    }

                    // With counts of 2, 1 and 1, the MWE modules get addresses 1 and 2, the
                    // SOLVATIX module gets 3 and the MAI module gets 4.
                    child.Address = currentAddress++;
                    child.IsVirtual = true;
                    // Each child is marked virtual and given new virtual fetcher and writer
                    // strategy instances.
                    child.FetcherStrategy = new VirtualDeviceConfigurationFetcher();
                    child.WriterStrategy = new VirtualDeviceConfigurationWriter();

                    device.AddChild(child);
                }
            }
        }

        private async Task<byte[]> FetchLogicConfigPage(DataIO.Connection.DeviceConnection conn, CancellationToken ct, IProgressReporter reporter)
        {
            var askFrame = conn.CreateFrame(null, QUESTION_TYPE.CONFIGURATION, 3);
            var response = await conn.ExchangeReadAsync(askFrame, REQUEST_TYPE.READ, ct, NUMBER_OF_FETCH_RETRIES);
            if (response == null)
            {
                Reporter.StatusError("Nie otrzymano odpowiedzi z urządzenia");
                throw new InvalidOperationException($"In SingleprocessorLogicalTreeFetcherStrategy ,did not receive answer from {conn.TargetName} for ask {BitConverter.ToString(askFrame)}");
            }
            // The returned array starts at the payload. Indexes 0 to 2 hold the module counts, and
            // index 11 holds the front options that FetchLogicalTreeAsync reads.
            return response.GetActualData(7, 22); 
        }

        private (int mwe, int solvatix, int mai) ExtractNumbersOfVirtualModules(byte[] frame)
        {
            return (mwe: frame[0], solvatix: frame[1], mai: frame[2]);
        }

        private void AddFrontToDevice(MLGBase device, byte frontOptions)
        {
            if (device is ConcreteModels.MLG.ATS3.ATS3_MLG)
            {
                var atsFront = ConfigurationObjectDatabase.GetModule<ATS3Front_Model>();
                // The ATS3 front has an LCD when bit 0 of the options byte is clear. Initialize is
                // called only after HasLcd has been set.
                atsFront.HasLcd = BitUtils.IsBitSet(frontOptions, 0) == false;
                atsFront.Initialize();
                device.AddChild(atsFront);
            }
            else if (device is ConcreteModels.MLG.SC16.SC16_MLG)
            {
                // The SC16 front is added as the database supplies it, and the options byte is not
                // used.
                device.AddChild(ConfigurationObjectDatabase.GetModule<SC16Front_Model>());
            }
            else
            {
                throw new ArgumentException("Invalid device type in SingleprocessorLogicalTreeFetcherStrategy");
            }
        }
    }
}
