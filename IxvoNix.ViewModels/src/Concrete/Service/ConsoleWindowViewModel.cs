/*
 * Shows a rolling console of communication frames and lets the user send hand-typed hex requests
 * to a chosen device connection. The constructor subscribes HandleNewCommunicationFrame to
 * Reporter.Instance, and ClosingCommand must run to remove that subscription. Each incoming frame
 * passes the StopObserve, SkipBuffers and FilterPattern checks, then replaces the oldest entry of
 * a fixed 120-line queue, and ConsoleText is rebuilt from the whole queue. SendCommnd parses Data
 * into bytes, writes them, waits briefly, reads a response and logs both the request and the
 * response through Reporter.
 */
using IxvoNix.Core;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.ViewModels.Command;
using IxvoNix.ViewModels.Command.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Service
{
    public class ConsoleWindowViewModel : ViewModels.Base.ViewModelBase
    {
        private string data = string.Empty;
        private string filterPatter = string.Empty;
        /// <summary>
        /// Every filter regex starts with this prefix, so a pattern must follow some ': ' in the
        /// frame text rather than the start of the line.
        /// </summary>
        private const string patternPrefix = ".*: ";
        private string _actualPattern = string.Empty;
        /// <summary>
        /// Matches frames that contain, after a ': ', seven two-character groups each followed by
        /// '-' and then 25 or 05; SkipBuffers drops these frames.
        /// </summary>
        readonly Regex _bufferFrameRegex = new Regex(patternPrefix + "(\\S\\S-){7}(25|05)");
        /// <summary>
        /// Pre-filled with 120 empty strings so the count stays fixed, because every enqueue is
        /// paired with a dequeue. NUMBER_OF_LINES_TO_DISPLAY is a const, so it can be used here
        /// even though it is declared below.
        /// </summary>
        readonly Queue<string> _lines = new Queue<string>(Enumerable.Repeat(String.Empty, NUMBER_OF_LINES_TO_DISPLAY));
        private const int NUMBER_OF_LINES_TO_DISPLAY = 120;
        List<DeviceConnection> connections;
        private string consoleText;
        private bool stopObserve;
        private bool skipBuffers;
        private DeviceConnection selectedConnection;

        public List<DeviceConnection> Connections
        {
            get => connections;
            set => SetProperty(ref connections, value);
        }

        public string ConsoleText
        {
            get => consoleText;
            set => SetProperty(ref consoleText, value);
        }

        public bool StopObserve
        {
            get => stopObserve;
            set => SetProperty(ref stopObserve, value);
        }

        public bool SkipBuffers
        {
            get => skipBuffers;
            set => SetProperty(ref skipBuffers, value);
        }

        public DeviceConnection SelectedConnection
        {
            get => selectedConnection;
            set => SetProperty(ref selectedConnection, value);
        }

        public string Data
        {
            get => data;
            set => SetProperty(ref data, value);
        }

        public string FilterPattern
        {
            get => filterPatter;
            set
            {
                // Lowercase or uppercase x is a wildcard for one non-whitespace character: '01-xx'
                // becomes '01-\S\S'. An empty value turns filtering off through UsePattern.
                _actualPattern = value.Replace("x", "\\S").Replace("X", "\\S");
                SetProperty(ref filterPatter, value);
            }
        }

        public AsyncRelayCommand SendCommnd { get; }
        public RelayCommand ClosingCommand { get; }
        public RelayCommand ClearCommand { get; }

        public ConsoleWindowViewModel(IEnumerable<DeviceConnection> deviceConnections)
        {
            SendCommnd = new AsyncRelayCommand(SendDataToConnection);
            ClosingCommand = new RelayCommand(UnregisterLogger);
            ClearCommand = new RelayCommand(ClearLogged);

            Connections = new List<DeviceConnection>(deviceConnections);
            // The last connection in the list is preselected. With no connections it is null, and
            // sending then does nothing.
            SelectedConnection = Connections.LastOrDefault();

            // Subscribed for the lifetime of the window. UnregisterLogger, run by ClosingCommand,
            // is the only place that removes it, so without it Reporter keeps calling this
            // instance.
            RegisterLogger();
        }

        private void ClearLogged()
        {
            lock (_lines)
            {
                ConsoleText = string.Empty;
                // Replaces each entry with an empty string instead of clearing the queue, which
                // keeps the fixed length that the unconditional dequeue in
                // HandleNewCommunicationFrame relies on.
                for (int i = 0; i < _lines.Count; i++)
                {
                    _lines.Dequeue();
                    _lines.Enqueue(string.Empty);
                }
            }
        }

        private void RegisterLogger()
        {
            Reporter.Instance.Register(HandleNewCommunicationFrame);
        }

        private void UnregisterLogger()
        {
            Reporter.Instance.Unregister(HandleNewCommunicationFrame);
        }

        private async Task SendDataToConnection()
        {
            // Does nothing when no connection is selected or Data is empty. A parse or write
            // exception is caught and logged as a failed send instead of reaching the command.
            if (SelectedConnection != null && !string.IsNullOrEmpty(Data))
            {
                try
                {
                    byte[] request = ConvertStringToByteArray(Data);
                    await WriteToConnectionAndReadResponse(request);
                }
                catch
                {
                    Reporter.LogCommunication("MANUAL REQ: Nie udało się wysłać danych");
                }
            }
        }

        private byte[] ConvertStringToByteArray(string data)
        {
            // Accepts bytes separated by single spaces or dashes: ' 01-A0 ff ' gives 0x01, 0xA0,
            // 0xFF. Doubled separators leave empty tokens, and an empty or non-hex token makes
            // byte.Parse throw.
            return data.Trim().Replace('-', ' ').Split(' ').Select(c => byte.Parse(c, NumberStyles.HexNumber)).ToArray();
        }

        private async Task WriteToConnectionAndReadResponse(byte[] request)
        {
            // Observation is on during the exchange and switched off at the end, so after a manual
            // send the console ignores further frames until StopObserve is cleared.
            StopObserve = false;
            if (await SelectedConnection.WriteDirectAsync(request))
            {
                Reporter.LogCommunication($"MANUAL REQ: {BitConverter.ToString(request)}");
                // Blocks the calling thread for 100 ms before reading, giving the device time to
                // answer.
                System.Threading.Thread.Sleep(100);
                Reporter.LogCommunication($"MANUAL RES: {BitConverter.ToString(await SelectedConnection.ReadDirectAsync())}");
            }
            else
            {
                Reporter.LogCommunication("MANUAL REQ: Nie udało się wysłać danych");
            }
            StopObserve = true;
        }

        private void HandleNewCommunicationFrame(object sender, APPLICATION_STATUS st, string text)
        {
            if (StopObserve)
                return;
            if (SkipBuffers && _bufferFrameRegex.IsMatch(text))
                return;
            if (UsePattern)
            {
                try
                {
                    // An invalid user pattern throws ArgumentException. It is swallowed, so the
                    // frame is shown unfiltered rather than dropped.
                    if (!Regex.IsMatch(text, patternPrefix + _actualPattern))
                        return;
                }
                catch (ArgumentException)
                {
                }
            }


            // Frames are logged from every communicating thread at once.
            lock (_lines)
            {
                _lines.Dequeue();
                _lines.Enqueue(text + "\r\n");
                // Concatenates all 120 entries, including leading empty ones, inside the lock, so
                // ConsoleText reflects one consistent queue state.
                ConsoleText = _lines.Aggregate((sumString, line) => sumString = sumString + line);
            }
        }

        private bool UsePattern => !string.IsNullOrEmpty(_actualPattern);
    }
}
