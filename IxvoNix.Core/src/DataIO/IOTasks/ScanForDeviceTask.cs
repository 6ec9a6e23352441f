using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Connect;

namespace IxvoNix.Core.DataIO.IOTasks
{
    /// <summary>
    /// Builds cold tasks that probe one link for responding devices; callers must call Start on the
    /// returned task, and every found device shares the scanning connection's protocol and medium.
    /// </summary>
    public static class ScanForDeviceTask
    {
        /// <summary>
        /// Get a Task that will try to find and identify device
        /// addresses from connection.
        /// </summary>
        /// <param name="connection">defined connection
        /// (medium configured, protocol automaticaly loaded)
        /// </param>
        /// <param name="ct">Cancellation Token</param>
        /// <param name="progress">receives every device that responded to the query</param>
        /// <returns>Task to execute</returns>
        public static Task Get(DeviceConnection connection, IProgress<DeviceConnection> progress,
            CancellationToken ct)
        {
            // Only TALMEREN and Modbus links can be scanned; any other protocol type throws before
            // a task is created.
            switch (connection.ProtocolType)
            {
                case CONNECTIONPROTOCOLTYPE.TALMEREN:
                    return ScanForTALMERENDevices(connection, ct, progress);
                case CONNECTIONPROTOCOLTYPE.Modbus:
                    return ScanForModbusDevices(connection, ct, progress);
                default:
                    throw new ArgumentException("Undefined protocol type");
            }
        }
        
        /// <summary>
        /// Scans for TALMEREN devices on established connection
        /// </summary>
        /// <param name="connection">Established connection</param>
        /// <param name="ct">cancellation token</param>
        /// <param name="progress">report progress target</param>
        /// <returns>running task</returns>
        public static Task ScanForTALMERENDevices(DeviceConnection connection,CancellationToken ct,
            IProgress<DeviceConnection> progress)
        {
            // Everything runs inside the task body, so nothing touches the link until the returned
            // task is started.
            Action task = () =>
            {
                IConnectionMedium m = connection.Medium;
                IProtocol p = connection.Protocol;

                try
                {
                    // A link that is not viable is disposed here, so the caller's connection
                    // cannot be reused after this early return.
                    if (connection.IsViable() == false)
                    {
                        Reporter.Status(null, Reporter.STATUS.ERROR, "Nie udało się nawiązać połączenia");
                        connection.Dispose();
                        return;
                    }

                    // Addresses run from 0 to 254; 255 is never asked because the loop stops at
                    // byte.MaxValue.
                    for (byte it = 0; it < byte.MaxValue; it++)
                    {
                        // Percentage is address over 255, so address 127 shows 49% and the last
                        // address asked shows 99%, never 100%.
                        Reporter.Status(null, Reporter.STATUS.BUSY,
                            "Przeszukiwanie medium: " + (int)((float)it / byte.MaxValue * 100f) + "%");
                        /*
                         * Query max n=3 times.
                         * After second query device appears to respond with echoing
                         * so we should get valid response the second time.
                         * After that on third query device should have leave the ASK mode (listen-only, not responding)
                         * Any other subsequent query is unnecessary.
                         */
                        for (int inner = 0; inner < 3; inner++)
                        {
                            ct.ThrowIfCancellationRequested();
                            var request = p.GetFrame(
                                null,
                                0xFF, it,
                                0x00, QUESTIONTYPE.ASK, 0x00, 0x00
                            );

                            // Begin is called before every query, and a false result aborts the
                            // whole scan via the InvalidOperationException handler.
                            if (!m.Begin())
                            {
                                Reporter.Status(null, Reporter.STATUS.ERROR, "Port nie odpowiada");
                                throw new InvalidOperationException();
                            }

                            var resp = p.Exchange(request, m);

                            if (resp != null)
                            {
                                // The device type is read from byte 7 of a TALMEREN reply; a reply
                                // shorter than 8 bytes would throw out of the task.
                                DeviceConnection found = new DeviceConnection(p, m)
                                {
                                    deviceInterfaceAddress = it,
                                    DeviceTypeID = resp[7],
                                    ProtocolType = CONNECTIONPROTOCOLTYPE.TALMEREN
                                };
                                progress.Report(found);
                                // Stop re-asking this address after the first reply so one device
                                // is reported only once.
                                break;
                            }
                        }
                    }

                    // This runs after any full pass, even when devices were reported, so the log
                    // text does not mean nothing was found.
                    Reporter.Log(null, Reporter.TYPE.INFO, "All adresses asked. Search ended with no results");
                    Reporter.Status(null, Reporter.STATUS.NORMAL, "Operacja wyszukiwania zakończona");
                }
                catch (OperationCanceledException)
                {
                    Reporter.Status(null, Reporter.STATUS.NORMAL, "Anulowano operację wyszukiwania");
                    Reporter.Log(null, Reporter.TYPE.ERROR, "Search cancelled");
                }
                catch (InvalidOperationException ie)
                {
                    Reporter.Log(null, Reporter.TYPE.ERROR, ie.Message);
                    Reporter.Status(null, Reporter.STATUS.ERROR, "Błąd połączenia");
                }
            };
            // Passing ct means a task cancelled before it starts never runs its body.
            return new Task(task, ct);
        }

        /// <summary>
        /// Same scan as the TALMEREN one but over Modbus addresses, opening the medium once instead
        /// of before each query.
        /// </summary>
        public static Task ScanForModbusDevices(DeviceConnection connection, CancellationToken ct,
            IProgress<DeviceConnection> progress)
        {
            return new Task(() =>
            {
                IConnectionMedium m = connection.Medium;
                IProtocol p = connection.Protocol;
                try
                {
                    if (m.Begin() == false)
                    {
                        Reporter.Status(null, Reporter.STATUS.ERROR, "Nie udało się nawiązać połączenia");
                        return;
                    }

                    // Only addresses 247 to 254 are asked, eight in all, so progress starts at 96%
                    // (247/255).
                    for (byte address = 247; address < byte.MaxValue; address++)
                    {
                        Reporter.Status(null, Reporter.STATUS.BUSY, 
                            $"Przeszukiwanie medium: {(int) ((float) address / byte.MaxValue * 100f)}%");
                        for (int i = 0; i < 3; i++)
                        {
                            ct.ThrowIfCancellationRequested();
                            var request = p.GetFrame(
                                null, 
                                0xFF, 
                                address,
                                0x00, 
                                QUESTIONTYPE.ASK, 0x00, 0x00
                            );
                            var resp = p.Exchange(request, m);

                            if (resp != null)
                            {
                                // Modbus replies carry the device type at byte 16, so replies need
                                // at least 17 bytes.
                                DeviceConnection found = new DeviceConnection(p, m)
                                {
                                    deviceInterfaceAddress = address,
                                    DeviceTypeID = resp[16],
                                    ProtocolType = CONNECTIONPROTOCOLTYPE.Modbus
                                };
                                progress.Report(found);
                                break;
                            }
                        }
                    }

                    Reporter.Status(null, Reporter.STATUS.NORMAL, "Operacja wyszukiwania zakończona");
                    Reporter.Log(null, Reporter.TYPE.INFO, "All adresses asked. Search ended with no results");
                }
                catch (OperationCanceledException)
                {
                    Reporter.Status(null, Reporter.STATUS.NORMAL, "Anulowano operację wyszukiwania");
                    Reporter.Log(null, Reporter.TYPE.ERROR, "Search cancelled");
                }
                catch (InvalidOperationException ie)
                {
                    Reporter.Log(null, Reporter.TYPE.ERROR, ie.Message);
                    Reporter.Status(null, Reporter.STATUS.ERROR, "Błąd połączenia");
                }
            }, ct);
        }



    }
}
