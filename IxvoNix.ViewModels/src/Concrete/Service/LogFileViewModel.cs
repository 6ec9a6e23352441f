/*
 * Loads the tail of the application or communication log from the working directory and turns each
 * line into a LogEntry with a severity. The constructor picks the file from the log type and
 * starts StartLoadingLogFile without awaiting it, so LogEntries is filled later by a thread-pool
 * task. Loading reads up to EntriesToDisplay lines, reverses them and passes them to the parser
 * for that log type. Any failure is logged and leaves LogEntries unchanged.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command;
using IxvoNix.ViewModels.Misc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Service
{
    public class LogFileViewModel : ViewModelBase
    {
        /// <summary>
        /// Skips leading non-digit characters. Content captures the timestamp-like prefix, a 4 to 6
        /// character type word and the rest of the line, and Type holds that word. For '--
        /// 12:00:01,500 ERROR failed', Content is '12:00:01,500 ERROR failed' and Type is 'ERROR'.
        /// </summary>
        private const string APPLICATION_LOG_REGEX_PATTERN = "^[^\\d]*(?<Content>(?:[\\d -:,]+) (?<Type>\\w{4,6}) (?:[\\s\\S]*?))(\\r\\n)?(?=^[\\d -:,]+|\\z)";
        private const string APPLICATION_LOG_FILENAME = "ApplicationLog";
        private const string COMMUNICATION_LOG_FILENAME = "CommunicationLog";
        private const string LOG_FILE_EXTENSION = ".log";
        private LogEntry[] logEntries;
        private int entriesToDisplay = 256;

        private string _filePath;
        private LOG_TYPE _logType;

        public LogEntry[] LogEntries
        {
            get => logEntries;
            set => SetProperty(ref logEntries, value);
        }

        public int EntriesToDisplay
        {
            get => entriesToDisplay;
            set => SetProperty(ref entriesToDisplay, value);
        }

        public AsyncRelayCommand LoadNewLogFileCommand { get; }

        public LogFileViewModel(LOG_TYPE logType)
        {
            _logType = logType;
            var fileName = logType == LOG_TYPE.APPLICATION
                                                    ? APPLICATION_LOG_FILENAME
                                                    : COMMUNICATION_LOG_FILENAME;
            _filePath = Path.Combine(Directory.GetCurrentDirectory(), fileName + LOG_FILE_EXTENSION);
            LoadNewLogFileCommand = new AsyncRelayCommand(StartLoadingLogFile);
            // Not awaited, so the constructor returns before the file is read.
            LoadNewLogFileCommand.ExecuteAsync();
        }

        private Task StartLoadingLogFile() => Task.Run(() =>
        {
            try
            {
                // EntriesToDisplay is read on each run, so changing it and executing
                // LoadNewLogFileCommand again reloads with the new count. ToArray forces the lazy
                // reader here, inside the try, so file errors are caught below.
                var lines = LoadLogFileLines(_filePath, EntriesToDisplay).Reverse().ToArray();
                if (_logType == LOG_TYPE.APPLICATION)
                    LogEntries = ExtractApplicationLogEntriesFromEnd(lines).ToArray();
                else
                    LogEntries = ExtractCommunicationLogEntriesFromEnd(lines).ToArray();
            }
            catch (Exception ex)
            {
                Reporter.LogError("Error in LoadLogFileLines while loading log file, filePath: " + _filePath, ex);
            }
        });

        private IEnumerable<LogEntry> ExtractApplicationLogEntriesFromEnd(string[] logContent)
        {
            foreach (string logLine in logContent)
            {
                var match = Regex.Match(logLine, APPLICATION_LOG_REGEX_PATTERN);
                // When the line does not match, the whole line is kept and the empty Type group
                // yields INFO. ERROR is chosen only when the type word contains 'ERROR'.
                yield return new LogEntry(match.Success ? match.Groups["Content"].Value : logLine,
                    Regex.IsMatch(match.Groups["Type"].Value, "ERROR") ? LOG_ENTRY_TYPE.ERROR : LOG_ENTRY_TYPE.INFO);
            }
        }

        private IEnumerable<LogEntry> ExtractCommunicationLogEntriesFromEnd(string[] logContent)
        {
            foreach (string logLine in logContent)
            {
                // Any line containing 'ERR' anywhere is marked as an error; all other lines are
                // data.
                yield return new LogEntry(logLine, Regex.IsMatch(logLine, "ERR") ? LOG_ENTRY_TYPE.ERROR : LOG_ENTRY_TYPE.DATA);
            }
        }

        private IEnumerable<string> LoadLogFileLines(string filePath, int count)
        {
            // FileShare.ReadWrite allows opening the file while another handle still has it open
            // for writing.
            using (var reader = new ReverseStreamReader(File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                for (int i = 0; i < count; i++)
                {
                    string line = reader.ReadLine();
                    // Stops at the first null or empty line, so a blank line ends the load early
                    // even when count has not been reached.
                    if (string.IsNullOrEmpty(line))
                        break;
                    yield return line.Trim();
                }
            }
        }
    }
}
