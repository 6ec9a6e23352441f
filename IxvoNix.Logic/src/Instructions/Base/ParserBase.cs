/*
 * Base for text parsers: subclasses use Check to decide whether a line fits their form and Parse
 * to build the instruction, and TryParse wraps Parse.
 */
using System;
using IxvoNix.Logic.Instructions;
using IxvoNix.Logic.Instructions.Interfaces;
using System.Text.RegularExpressions;

namespace IxvoNix.Logic.Instructions.Base
{
    public abstract class ParserBase
    {
        /// <summary>
        /// Static, so one value serves every subclass; Singleline lets '.' also match newlines.
        /// </summary>
        protected static RegexOptions globalOptions = RegexOptions.Compiled | RegexOptions.Singleline;

        public abstract bool Check(string text);

        public abstract IInstruction Parse(string text);

        /// <summary>
        /// Any exception from Parse, of any type, becomes false with a null instruction, so the
        /// cause is lost.
        /// </summary>
        public bool TryParse(string text, out IInstruction instruction)
        {
            try
            {
                instruction = Parse(text);
                return true;
            }
            catch (Exception)
            {
                instruction = null;
                return false;
            }
        }
    }
}
