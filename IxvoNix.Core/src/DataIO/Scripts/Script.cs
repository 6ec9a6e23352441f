using IxvoNix.Connect.Mediums;
using IxvoNix.Connect.Structs;
using IxvoNix.Core.DataIO.Scripts.Interfaces;
using IxvoNix.Core.DataIO.Scripts.Models;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.DataIO.Scripts
{
    /// <summary>
    /// Represents script as structure based on interface <see cref="IRunnableSequence"/> with basic functionality to run 
    /// with an <see cref="IConnectionMedium"/> object as parameter.
    /// </summary>
    public class Script
    {
        private List<IRunnableSequence> _sequences;

        public ConnectionInfo MediumInfo { get; private set; }

        public static Script Parse(string content)
        {
            // Splitting on both CR and LF while dropping empty entries makes CRLF and LF files
            // parse the same way, and it also removes blank lines. Empty content leaves no lines,
            // so the next line throws.
            string[] lines = content.Split(System.Environment.NewLine.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            string firstLine = lines[0];
            var script = new Script();

            // The OPEN line is optional and only recognised as the first line. Without it,
            // MediumInfo stays null.
            if (MediumOpenSequence.CanParse(firstLine))
            {
                var mediumInformation = MediumOpenSequence.Parse(firstLine);
                script.MediumInfo = mediumInformation.MediumInfo;
                lines = lines.Skip(1).ToArray();
            }

            // The factory is lazy, so copying its output into a list forces parsing now. That way
            // ScriptException comes from Parse and not later during GetAll or Run.
            script._sequences = new List<IRunnableSequence>(RunnableSequenceFactory.Parse(lines));
            return script;
        }

        public static bool TryParse(string content, out Script script)
        {
            try
            {
                script = Script.Parse(content);
                return true;
            }
            catch
            {
                script = null;
                return false;
            }
        }

        /// <summary>
        /// Gets script steps recursively.
        /// </summary>
        public IEnumerable<IRunnableSequence> GetAll()
        {
            foreach (var step in _sequences)
            {
                // Nested steps are flattened, so a loop contributes its body repeated once per
                // iteration, not the loop itself.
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

        /// <summary>
        /// Executes all the <see cref="IRunnableSequence"/> in the script.
        /// </summary>
        /// <param name="medium">Medium on which script will be executed.</param>
        /// <returns>Object values as text after each step.</returns>
        public string Run(IConnectionMedium medium)
        {
            var consoleOutput = string.Empty;
            foreach (var sequence in _sequences)
            {
                // Steps run in file order, and their outputs are concatenated without any
                // separator.
                consoleOutput += sequence.Run(medium);
            }

            return consoleOutput;
        }
    }
}
