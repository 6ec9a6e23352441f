/*
 * Recognizes the return keywords RET, RETC and RETCN and wraps the matched keyword in an ILReturn.
 * When nothing matches, it throws FormatException or returns null, depending on the flag.
 */
using System;
using System.Text.RegularExpressions;
using IxvoNix.Logic.Instructions.Models;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class ReturnOperatorParser : Parser<ILReturn>
    {
        //Wyrażenie regularne do dopasowania instrukcji wyjścia z funkcji
        private const string RETURN_OPERATION_PATTERN = @"(?<il_return_operator>RETCN|RETC|RET)\s*";

        /// <summary>
        /// The pattern is unanchored, so the keyword may appear anywhere in the text. Listing
        /// longer keywords first means "RETCN" is captured whole.
        /// </summary>
        private readonly Regex _patternRegex = new Regex(RETURN_OPERATION_PATTERN, RegexOptions.Compiled | RegexOptions.Singleline);
        protected override ILReturn InternalParse(string text, bool throwException)
        {
            var instructionMatch = _patternRegex.Match(text);

            if (!instructionMatch.Success)
            {
                if (throwException)
                {
                    throw new FormatException("Nie udało się wczytać kodu " + text + " jako instrukcji powrotu.");
                }
                return null;
            }

            var @operator = instructionMatch.Groups["il_return_operator"].Value;

            return new ILReturn(@operator);
        }
    }
}
