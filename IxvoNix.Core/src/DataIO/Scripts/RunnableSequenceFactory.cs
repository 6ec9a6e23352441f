/*
 * Turns script lines into steps lazily. Each line goes to the first type whose check accepts it,
 * in the order output, delay, then FOR. A FOR line takes the following, more deeply tab-indented
 * lines as its body and consumes them. Blank lines are skipped, and any other line throws
 * ScriptException.
 */
using IxvoNix.Core.DataIO.Scripts.Exceptions;
using IxvoNix.Core.DataIO.Scripts.Interfaces;
using IxvoNix.Core.DataIO.Scripts.Models;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.DataIO.Scripts
{
    public static class RunnableSequenceFactory
    {
        public static IEnumerable<IRunnableSequence> Parse(IEnumerable<string> lines)
        {
            // An array lets the loop index jump past a FOR body once it has been consumed.
            string[] linesArray = lines.ToArray();
            for (int i = 0; i < linesArray.Length; i++)
            {
                // The checks are loose, so their order decides ambiguous lines. A line containing
                // both DELAY and FOR becomes a delay.
                if (OutputSequence.CanParse(linesArray[i]))
                {
                    yield return OutputSequence.Parse(linesArray[i]);
                }
                else if (DelaySequence.CanParse(linesArray[i]))
                {
                    yield return DelaySequence.Parse(linesArray[i]);
                }
                else if (ForLoopSequence.CanParse(linesArray[i]))
                {
                    var tabsCount = CountTabs(linesArray[i]);

                    List<string> forLoopLines = new List<string>() { linesArray[i] };
                    // Example: "FOR 2", "\tDELAY 5", "\tDELAY 6", "DELAY 7" gives a body of two
                    // lines and stops at "DELAY 7". An unindented blank line also ends the body.
                    while (++i < linesArray.Length && CountTabs(linesArray[i]) > tabsCount)
                    {
                        forLoopLines.Add(linesArray[i]);
                    }
                    // Steps back one line so the loop's i++ lands on the first line after the
                    // body.
                    i--;
                    yield return ForLoopSequence.Parse(forLoopLines);
                }
                else if (!string.IsNullOrWhiteSpace(linesArray[i]))
                {
                    throw new ScriptException($"Parse error in RunnableSequenceFactory, could not parse for line {linesArray[i]}");
                }
            }
        }

        /// <summary>
        /// This counts leading tab characters only, so space indentation counts as 0. A line made
        /// entirely of tabs returns its length.
        /// </summary>
        private static int CountTabs(string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != '\t')
                {
                    return i;
                }
            }

            return text.Length;
        }
    }
}
