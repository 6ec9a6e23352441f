/*
 * Holds one immutable status message with its status type; the single-argument constructor marks
 * it NORMAL.
 */
using IxvoNix.Core;

namespace IxvoNix.ViewModels.Misc
{
    public class StatusEntry
    {
        public string Content { get; }
        public APPLICATION_STATUS Type { get; }

        public StatusEntry(string content) : this(content, APPLICATION_STATUS.NORMAL)
        {

        }

        public StatusEntry(string content, APPLICATION_STATUS type)
        {
            this.Content = content;
            this.Type = type;
        }

    }
}
