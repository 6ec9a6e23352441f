using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Mediums;
using IxvoNix.Connect.Models;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Service.Console
{
    /// <summary>
    /// The console's link and exchange: the chosen serial port, Ethernet address or one of the
    /// program's open mediums is opened, hex frames typed in are written to it and the answers are
    /// shown, one line per frame.
    /// </summary>
    public partial class ConsoleViewModel
    {
        /// <summary>
        /// A TALMEREN buffer frame: its eighth byte is the buffer question, 0x05 or 0x25.
        /// </summary>
        private static readonly Regex _bufferFrameRegex = new Regex("^\\S+: (\\S\\S-){7}(25|05)");

        private IConnectionMedium _medium;

        /// <summary>
        /// A medium that was already open when the console took it belongs to a connection of the
        /// program, so stopping the console leaves it open.
        /// </summary>
        private bool _openedHere;

        private void ClearConsoleBox()
        {
            ConsoleText = string.Empty;
        }

        /// <summary>
        /// Starts the link chosen by the Use* flags, or stops the running one.
        /// </summary>
        private void StartConnnection()
        {
            if (IsStarted)
            {
                if (_openedHere)
                {
                    _medium?.Close();
                }
                _medium = null;
                IsStarted = false;
                ConnectionConfigChoosed = false;
                AppendLine("Połączenie zamknięte");
                return;
            }

            try
            {
                _medium = CreateMedium();
                if (_medium == null)
                {
                    AppendLine("Nie wybrano połączenia");
                    return;
                }

                _openedHere = !_medium.Connected;
                if (!_medium.Connected && !_medium.Open())
                {
                    _medium = null;
                    AppendLine("Nie udało się otworzyć połączenia");
                    return;
                }

                IsStarted = true;
                ConnectionConfigChoosed = true;
                AppendLine("Połączenie otwarte");
            }
            catch (Exception e)
            {
                _medium = null;
                AppendLine("Nie udało się otworzyć połączenia: " + e.Message);
            }
        }

        /// <summary>
        /// Sends MessageText, hex bytes separated by spaces or dashes, and shows the answer.
        /// </summary>
        private async void SendMessage()
        {
            if (!IsStarted || _medium == null || string.IsNullOrWhiteSpace(MessageText))
            {
                return;
            }

            byte[] frame;
            try
            {
                frame = MessageText.Trim().Replace('-', ' ')
                                   .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                                   .Select(x => byte.Parse(x, NumberStyles.HexNumber))
                                   .ToArray();
            }
            catch (FormatException)
            {
                AppendLine("Nieprawidłowy format danych");
                return;
            }

            IConnectionMedium medium = _medium;
            try
            {
                (bool written, byte[] answer) = await Task.Run(() =>
                {
                    bool ok = medium.Write(frame);
                    return (ok, ok ? medium.Read() : null);
                });

                AppendFrame("OUT", written ? frame : null);
                AppendFrame("IN", answer);
            }
            catch (Exception e)
            {
                AppendLine("Błąd komunikacji: " + e.Message);
            }
        }

        private IConnectionMedium CreateMedium()
        {
            if (UseSerialConnection)
            {
                return MediumFactory.CreateMedium(new ConnectionRequest
                {
                    Medium = MEDIUM_TYPE.SERIALPORT,
                    PortName = ConnectionPort,
                    BaudRate = (int)Bitrate,
                    DataBits = (int)DataBits,
                    Parity = Parity,
                    StopBits = StopBits
                });
            }
            if (UseEthernetConnection)
            {
                return MediumFactory.CreateMedium(new ConnectionRequest
                {
                    Medium = MEDIUM_TYPE.ETHERNET,
                    Address = TargetIpAddress?.ToString(),
                    Port = TargetPort
                });
            }
            return UseIxvonixConnection ? SelectedIxvonixMedium : null;
        }

        /// <summary>
        /// Incoming frames are left out while StopObserve is set, and buffer frames while
        /// SkipBuffers is set.
        /// </summary>
        private void AppendFrame(string direction, byte[] frame)
        {
            string line = frame == null || frame.Length == 0
                ? $"{direction}: brak danych"
                : $"{direction}: {BitConverter.ToString(frame)}";

            if (direction == "IN" && StopObserve)
                return;
            if (SkipBuffers && _bufferFrameRegex.IsMatch(line))
                return;

            AppendLine(line);
        }

        private void AppendLine(string line)
        {
            lock (_lock)
            {
                ConsoleText = (ConsoleText ?? string.Empty) + line + Environment.NewLine;
            }
        }
    }
}
