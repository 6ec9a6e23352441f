/*
 * Immutable log line pairing text with a LOG_ENTRY_TYPE; the one-argument constructor sets the
 * type to INFO.
 */
using IxvoNix.Core;

namespace IxvoNix.ViewModels.Misc
{
    public class LogEntry
    {
        public LogEntry(string content) : this(content, LOG_ENTRY_TYPE.INFO) { }

        public LogEntry(string content, LOG_ENTRY_TYPE type)
        {
            Content = content;
            Type = type;
        }

        public string Content { get; }

        public LOG_ENTRY_TYPE Type { get; }
    }
}
