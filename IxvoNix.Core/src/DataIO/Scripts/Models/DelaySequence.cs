/*
 * Turns a "DELAY n" script line into a step that blocks the calling thread for n milliseconds and
 * reports how long it actually waited. CanParse is a loose keyword check, while Parse applies the
 * stricter pattern and throws ScriptException when it fails. ToString rebuilds the script line
 * from the parsed value.
 */
using IxvoNix.Connect.Mediums;
using IxvoNix.Core.DataIO.Scripts.Exceptions;
using IxvoNix.Core.DataIO.Scripts.Interfaces;
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;

namespace IxvoNix.Core.DataIO.Scripts.Models
{
    public class DelaySequence : IRunnableSequence
    {
        private const string DELAY_SEQUENCE_PATTERN = @".*DELAY.*";
        /// <summary>
        /// Unanchored, with exactly one whitespace character before the number and up to ten
        /// digits. For example, "DELAY 9999999999" matches the pattern but overflows int.
        /// </summary>
        private static readonly string DELAY_SEQUENCE_FULL_PATTERN = @"\s*?DELAY\s(?<_delayValue>\d{1,10})";

        private int _delayValue;

        public static DelaySequence Parse(string line)
        {
            var match = Regex.Match(line, DELAY_SEQUENCE_FULL_PATTERN);
            var sequence = new DelaySequence();

            // TryParse writes the number straight into the new instance's field. A number that
            // overflows int lands here too and raises the same ScriptException as a non-matching
            // line.
            if (!match.Success || !int.TryParse(match.Groups["_delayValue"]?.Value, out sequence._delayValue))
            {
                throw new ScriptException($"Parse error in DelaySequence, could not parse line: {line}");
            }

            return sequence;
        }

        public static bool TryParse(string line, out DelaySequence sequence)
        {
            try
            {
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
            return Regex.IsMatch(line, DELAY_SEQUENCE_PATTERN);
        }

        /// <inheritdoc/>
        public string Run(IConnectionMedium medium)
        {
            var sw = Stopwatch.StartNew();
            // The captured group holds digits only, so the value is never negative. DELAY 0
            // returns almost at once.
            Thread.Sleep(_delayValue);
            sw.Stop();
            // The measured time can exceed the requested delay because of thread scheduling, so
            // the reported value is not just an echo of _delayValue.
            return $"Waited {sw.ElapsedMilliseconds} ms{System.Environment.NewLine}";
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"DELAY {_delayValue}";
        }
    }
}
