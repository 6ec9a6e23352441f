/*
 * Transfers PLC program files between a local file and a CZAZNT device over TFTP. Each file type
 * maps to a fixed remote path under /mt/plc/. Every transfer blocks the view model's observers and
 * unblocks them in a finally block, even when the transfer throws. The TFTP client connects
 * directly to the Ethernet port's IP and TFTP port when that protocol is enabled, and otherwise
 * runs over the device's existing connection.
 */
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConnectionPorts.Specialized.CZAZNT;
using IxvoNix.Core.Enums;
using IxvoNix.Core.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using TALMEREN.Tftp.Client;
using TALMEREN.Tftp.Connection.Interfaces;

namespace IxvoNix.ViewModels.Plc
{
    /// <summary>
    /// Implementation of the IPlcController interface (MVVM) communicating with PLC.
    /// </summary>
    public class CZAZNTPlcController : IPlcController
    {
        private const string PLC_BASE_PATH = "/mt/plc/";
        private const string PLC_BASE_FILE_NAME = "prg";
        private const string BINARY_PROGRAM_FILE_PATH = PLC_BASE_PATH + PLC_BASE_FILE_NAME + ".bin";
        private const string LADDER_PROGRAM_FILE_PATH = PLC_BASE_PATH + PLC_BASE_FILE_NAME + ".src";
        private const string INSTRUCTION_LIST_PROGRAM_FILE_PATH = PLC_BASE_PATH + PLC_BASE_FILE_NAME + ".src";

        private readonly CZAZNTViewModel _viewModel;
        private readonly CZAZNT_MLG _confObj;


        public CZAZNTPlcController(CZAZNTViewModel viewModel)
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            // Requires the view model's ConfObj to be a CZAZNT_MLG, so a null ConfObj or any other
            // type throws here rather than during a transfer.
            _confObj = viewModel.ConfObj as CZAZNT_MLG ?? throw new ArgumentException("Invalid confObj type or confObj null.");
        }

        public async Task<string> DownloadAsync(PlcFileType type = PlcFileType.Compiled, IProgress<long> progress = null)
        {
            // GetTempFileName creates an empty file, and its path is returned only when the
            // download reports success; otherwise the result is null.
            string filepath = Path.GetTempFileName();
            string remoteFilePath = GetFilepathFromFileType(type);

            return await DownloadFileWithTFTP(remoteFilePath, filepath, progress) ? filepath : null;
        }

        public async Task<bool> UploadAsync(string filepath, PlcFileType type = PlcFileType.Compiled, IProgress<long> progress = null)
        {
            // Checked before observers are blocked, so a missing local file throws without
            // touching the device.
            if (!File.Exists(filepath))
            {
                throw new ArgumentException($"File {filepath} does not exist.");
            }

            string remoteFilepath = GetFilepathFromFileType(type);
            return await UploadFileWithTFTP(remoteFilepath, filepath, progress);
        }


        private string GetFilepathFromFileType(PlcFileType type)
        {
            // For example, Compiled maps to /mt/plc/prg.bin, and a value outside the three handled
            // types throws NotSupportedException.
            return type switch
            {
                PlcFileType.Compiled => BINARY_PROGRAM_FILE_PATH,
                PlcFileType.LadderDiagram => LADDER_PROGRAM_FILE_PATH,
                PlcFileType.InstructionList => INSTRUCTION_LIST_PROGRAM_FILE_PATH,
                _ => throw new NotSupportedException("Invalid plc file type.")
            };
        }

        #region Transfer
        private async Task<bool> UploadFileWithTFTP(string remoteFilePath, string localFilePath, IProgress<long> progress)
        {
            try
            {
                // Blocked before the client is created, so a failure while creating the client
                // still reaches the finally block and unblocks them.
                _viewModel.ToggleBlockObservers(blocked: true);

                using TftpClient client = CreateTransferClient(_confObj);
                return await client.UploadAsync(remoteFilePath, localFilePath);
            }
            finally
            {
                _viewModel.ToggleBlockObservers(blocked: false);
            }
        }

        private async Task<bool> DownloadFileWithTFTP(string remoteFilePath, string localFilePath, IProgress<long> progress)
        {
            try
            {
                _viewModel.ToggleBlockObservers(blocked: true);

                using TftpClient client = CreateTransferClient(_confObj);

                // The handler is attached only when a progress sink is given, and it lives as long
                // as the client, which is disposed at the end of the try block.
                if (progress != null)
                {
                    client.OnProgress += CreateClientProgressChangedHandler(progress);
                }

                return await client.DownloadAsync(remoteFilePath, localFilePath);
            }
            finally
            {
                _viewModel.ToggleBlockObservers(blocked: false);
            }
        }

        private EventHandler<TftpProgress> CreateClientProgressChangedHandler(IProgress<long> progress)
        {
            return (sender, e) =>
            {
                // Forwards the TotalBytesCount of each progress event to the caller.
                progress.Report(e.TotalBytesCount);
            };
        }
        #endregion

        #region Communication
        private TftpClient CreateTransferClient(CZAZNT_MLG confObj)
        {
            var (viaEthernet, tftpIPEndpoint) = ExtractTftpConnectionParametersFromPort(confObj);

            // When TFTP is disabled on the Ethernet port, the endpoint is ignored and the transfer
            // goes through the device connection adapter.
            if (!viaEthernet)
            {
                return new TftpClient(new DeviceConnectionAdapter(confObj.Connection));
            }
            else
            {
                return new TftpClient(tftpIPEndpoint.Address, tftpIPEndpoint.Port);
            }
        }

        private (bool viaEthernet, IPEndPoint tftpIPEndpoint) ExtractTftpConnectionParametersFromPort(CZAZNT_MLG confObj)
        {
            // First throws when the device has no Ethernet comm port, and the TFTP protocol entry
            // is looked up by the exact name TFTP.
            var ethernetPort = confObj.CommPorts.OfType<CZAZNTEthernetCommPort>().First();
            var ipAddress = new IPAddress(ethernetPort.IPAddr);

            CZAZNT_Protocol tftpProtocol = ethernetPort.Protocols.FirstOrDefault(x => x.Name == "TFTP");
            var port = tftpProtocol.Port; // NOTE: ushort

            // The protocol's Enabled flag decides the transport and is returned together with the
            // port's IP address and the TFTP port number.
            return (tftpProtocol.Enabled, new IPEndPoint(ipAddress, port));
        }
        #endregion
    }
}
