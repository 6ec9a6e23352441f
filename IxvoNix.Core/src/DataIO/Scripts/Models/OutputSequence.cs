/*
 * Turns one script line into bytes to send and an optional expected answer, then plays it against
 * a connection medium. Parse checks the whole line with the full pattern, decodes the output hex
 * pairs and hands the text after IN: to InputSequence. Run writes the bytes, reads one answer only
 * when an answer is expected and the write succeeded, and returns a text report with one line per
 * step.
 */
using IxvoNix.Connect.Mediums;
using IxvoNix.Core.DataIO.Scripts.Base;
using IxvoNix.Core.DataIO.Scripts.Exceptions;
using IxvoNix.Core.DataIO.Scripts.Interfaces;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace IxvoNix.Core.DataIO.Scripts.Models
{
    /// <summary>
    /// Script line 'OUT: 01-03-00-10' that writes the given bytes to the medium. An optional
    /// 'IN: 01-03-??-??' part on the same line reads the answer and checks it against the given
    /// bytes, where "??" accepts any value.
    /// </summary>
    public class OutputSequence : Sequence, IRunnableSequence
    {
        /// <summary>
        /// Only looks for "OUT:" anywhere in the line, so a line that CanParse accepts may still
        /// fail Parse.
        /// </summary>
        private const string OUTPUT_SEQUENCE_PATTERN = @".*OUT:.*";
        /// <summary>
        /// Output must be two-digit hex pairs joined by dashes. The input part takes any two
        /// non-space characters per item, such as "??", and leaves the stricter check to
        /// InputSequence. At most one whitespace may follow each colon.
        /// </summary>
        private static readonly string OUTPUT_SEQUENCE_FULL_PATTERN = @"^\s*?OUT:\s?(?<Output>[0-9A-Fa-f]{2}(-[0-9A-Fa-f]{2})*)\s*?(IN:\s?(?<Input>\S{2}(-\S{2})*))?\s*$";

        private byte[] _outputData;
        private InputSequence _expectedInput;

        private OutputSequence()
        {
        }

        public static OutputSequence Parse(string line)
        {
            var match = Regex.Match(line, OUTPUT_SEQUENCE_FULL_PATTERN);
            if (!match.Success)
            {
                throw new ScriptException($"Parse error in OutputSequence, could not parse line: {line}");
            }

            var sequence = new OutputSequence();
            // The pattern has already limited each item to two hex digits, so the parse cannot
            // fail: "01-03-00-10" gives 0x01, 0x03, 0x00, 0x10.
            sequence._outputData = match.Groups["Output"].Value
                .Split('-')
                .Select(x => byte.Parse(x, System.Globalization.NumberStyles.HexNumber))
                .ToArray();

            // Without an IN part the expected input stays null, and Run only writes.
            if (match.Groups["Input"].Success)
            {
                if (!InputSequence.TryParse(match.Groups["Input"].Value, out sequence._expectedInput))
                {
                    throw new ScriptException($"Parse error in OutputSequence, could not parse expected input in line: {line}");
                }
            }

            return sequence;
        }

        public static bool TryParse(string line, out OutputSequence sequence)
        {
            try
            {
                // Any exception from Parse, ScriptException included, ends as false with a null
                // sequence.
                sequence = Parse(line);
                return true;
            }
            catch
            {
                sequence = null;
                return false;
            }
        }

        public static bool CanParse(string line)
        {
            return Regex.IsMatch(line, OUTPUT_SEQUENCE_PATTERN);
        }

        /// <inheritdoc/>
        public string Run(IConnectionMedium medium)
        {
            // An already connected medium is used as it is; when opening fails, nothing is written
            // and the report is this single line.
            if (!medium.Connected && !medium.Open())
            {
                return $"Could not open medium{Environment.NewLine}";
            }

            var sb = new StringBuilder();
            bool written = medium.Write(_outputData);
            sb.Append($"OUT: {BitConverter.ToString(_outputData)}{(written ? string.Empty : " (write failed)")}{Environment.NewLine}");

            if (_expectedInput != null)
            {
                // Read gives what arrived within the medium's read timeout, or null when nothing did.
                byte[] received = written ? medium.Read() : null;
                // A failed write also lands here as "no answer", since nothing was read after it.
                if (received == null || received.Length == 0)
                {
                    sb.Append($"IN: no answer, expected {_expectedInput}{Environment.NewLine}");
                }
                else
                {
                    string result = _expectedInput.IsMatch(received) ? "OK" : $"expected {_expectedInput}";
                    sb.Append($"IN: {BitConverter.ToString(received)} {result}{Environment.NewLine}");
                }
            }

            return sb.ToString();
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return _expectedInput == null
                ? $"OUT: {BitConverter.ToString(_outputData)}"
                : $"OUT: {BitConverter.ToString(_outputData)} IN: {_expectedInput}";
        }
    }
}
