/*
 * Represents a "FOR n" block. The header line gives the repeat count, and every following line is
 * parsed through RunnableSequenceFactory into child steps, so loops can nest. Run executes the
 * children n times and joins their output. GetNext and Reset support stepping one leaf at a time:
 * the two counters keep the position between calls, a nested loop is drained before its parent
 * advances, and the stepper stays exhausted until Reset is called. GetAll flattens the same order
 * lazily and ignores those counters.
 */
using IxvoNix.Connect.Mediums;
using IxvoNix.Core.DataIO.Scripts.Exceptions;
using IxvoNix.Core.DataIO.Scripts.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace IxvoNix.Core.DataIO.Scripts.Models
{
    public class ForLoopSequence : INestingRunnableSequence
    {
        /// <summary>
        /// Loose check that matches any line containing "FOR". The factory tests output and delay
        /// lines before this one.
        /// </summary>
        private const string FOR_LOOP_PATTERN = @"\s*?FOR\s?";
        /// <summary>
        /// The whitespace after FOR is optional, so "FOR3" parses with a count of 3.
        /// </summary>
        private static readonly string FOR_LOOP_FULL_PATTERN = @"\s*?FOR\s?(?<_forLoopCount>\d{1,10})";

        private int _forLoopCount;
        /// <summary>
        /// Index of the child that GetNext examines next within the current pass.
        /// </summary>
        private int _stepExecutionSequenceCounter;
        /// <summary>
        /// Number of passes GetNext has completed. Stepping ends when it reaches _forLoopCount.
        /// </summary>
        private int _stepExecutionForLoopsDoneCounter;
        private List<IRunnableSequence> _internalSequences;

        private ForLoopSequence()
        {
            _internalSequences = new List<IRunnableSequence>();
        }

        public static ForLoopSequence Parse(IEnumerable<string> lines)
        {
            // Null-safe for an empty line list: the empty header fails the match and throws.
            string forLine = lines.FirstOrDefault() ?? string.Empty;
            var match = Regex.Match(forLine, FOR_LOOP_FULL_PATTERN);
            var sequence = new ForLoopSequence();

            if (!match.Success || !int.TryParse(match.Groups["_forLoopCount"].Value, out sequence._forLoopCount))
            {
                throw new ScriptException($"Parse error in ForLoopSequence, could not parse for header line {forLine}");
            }

            // Body lines keep their extra indentation, and the factory compares tab counts
            // relatively, so deeper nested FOR blocks still group correctly. The List constructor
            // forces the factory's lazy parse, so body errors are thrown here.
            sequence._internalSequences = new List<IRunnableSequence>(RunnableSequenceFactory.Parse(lines.Skip(1)));

            return sequence;
        }

        public static bool TryParse(IEnumerable<string> lines,out ForLoopSequence sequence)
        {
            try
            {
                sequence = ForLoopSequence.Parse(lines);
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
            return Regex.IsMatch(line, FOR_LOOP_PATTERN);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // For example, a loop with 3 repeats and 2 children prints "FOR 3 {2}". The doubled
            // braces emit literal braces.
            return $"FOR {_forLoopCount} {{{_internalSequences.Count}}}";
        }

        /// <inheritdoc/>
        public string Run(IConnectionMedium medium)
        {
            string consoleOutput = string.Empty;
            // A count of 0 runs nothing and returns an empty string.
            for (int i = 0; i < _forLoopCount; i++)
            {
                foreach (var sequence in _internalSequences)
                {
                    string output = sequence.Run(medium);
                    if (!string.IsNullOrEmpty(output))
                    {
                        consoleOutput += output;
                    }
                }
            }

            return consoleOutput;
        }

        /// <inheritdoc/>
        public IRunnableSequence GetNext()
        {
            // Trace for FOR 2 with children [A, B]: successive calls return A, B, A, B, then null.
            // A loop with no children just counts its passes and returns null.
            while (_stepExecutionForLoopsDoneCounter < _forLoopCount)
            {
                // Past the last child: record a finished pass and wrap to the first child.
                if (_stepExecutionSequenceCounter >= _internalSequences.Count)
                {
                    _stepExecutionForLoopsDoneCounter++;
                    _stepExecutionSequenceCounter = 0;
                    continue;
                }

                if (_internalSequences[_stepExecutionSequenceCounter] is INestingRunnableSequence nestingSequence)
                {
                    // A nested loop keeps returning its own leaves until it returns null, and only
                    // then does this loop move on.
                    var nested = nestingSequence.GetNext();
                    if (nested != null)
                    {
                        return nested;
                    }

                    // Rewinds the drained nested loop so it replays from the start on the next
                    // outer pass.
                    nestingSequence.Reset();
                    _stepExecutionSequenceCounter++;
                    continue;
                }

                _stepExecutionSequenceCounter++;
                // The counter is advanced before returning, so the next call continues with the
                // following child.
                return _internalSequences[_stepExecutionSequenceCounter - 1];
            }

            return null;
        }

        /// <inheritdoc/>
        public void Reset()
        {
            // This clears the counters of this loop and of its nested loops.
            _stepExecutionForLoopsDoneCounter = 0;
            _stepExecutionSequenceCounter = 0;
            foreach (var nestingSequence in _internalSequences.OfType<INestingRunnableSequence>())
            {
                nestingSequence.Reset();
            }
        }

        /// <inheritdoc/>
        public IEnumerable<IRunnableSequence> GetAll()
        {
            // Independent of the GetNext counters, so it can be enumerated at any time without
            // disturbing stepwise execution.
            for (int i = 0; i < _forLoopCount; i++)
            {
                foreach (var step in _internalSequences)
                {
                    if (step is INestingRunnableSequence nestingSequence)
                    {
                        foreach (var internalStep in nestingSequence.GetAll())
                        {
                            yield return internalStep;
                        }
                    }
                    else
                    {
                        yield return step;
                    }
                }
            }
        }
    }
}
