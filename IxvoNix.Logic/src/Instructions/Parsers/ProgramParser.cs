using System.Text.RegularExpressions;
using IxvoNix.Logic.Instructions.Models.InstructionList;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class ProgramParser : Parser<ILProgram>
    {
        //Wyrażenie regularne do dopasowanie cały blok programu w standardzie IEC 61131-3 (tj. bez sekcji zmiennych lokalnych)
        private const string PROGRAM_BLOCK_PATTERN = @"(?:PROGRAM[ \t]*(?<program_name>\w*))(?:\n|\r)?(?<content>(?:.|\n|\r)+)(?:END_PROGRAM)";
        //Wyrażenie służy do usunięcia bloków komentarza z treści programu i umożliwienia parserowi dokładniejszego dopasowania bloków
        private const string COMMENT_BLOCK_PATTERN = @"(\(\*.*?\*\))";

        //Obiekt reprezentujący wyrażenie regularne do dopasowania programu ST
        private readonly Regex _programPatternRegex = new Regex(PROGRAM_BLOCK_PATTERN, RegexOptions.Multiline | RegexOptions.Compiled);

        //Obiekt reprezentujący wyrażenie regularne do dopasowania bloków komentarzy
        private readonly Regex _commentBlockRegex = new Regex(COMMENT_BLOCK_PATTERN, RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.Compiled);

        private readonly InstructionParser _instructionParser = new InstructionParser(null);
        protected override ILProgram InternalParse(string text, bool throwsException)
        {
            //Usunięcie bloków komentarzy
            string noCommentsBlocks = _commentBlockRegex.Replace(text, string.Empty);

            //Dopasowanie warunkowej instrukcji wprowadzającej blok programu ST
            var programMatch = _programPatternRegex.Match(noCommentsBlocks);

            if (programMatch.Success)
            {
                return ParseProgramBlock(programMatch.Groups["program_name"].Value, programMatch.Groups["content"].Value);
            }

            //Parsowanie obecnego tekstu jako program ST (takiego, który nie posiada jawnej sekcji programu (tj. nie używa sekcji PROGRAM)
            return ParseProgramBlock(string.Empty, noCommentsBlocks);
        }

        private ILProgram ParseProgramBlock(string name, string content)
        {
            var program = new ILProgram() { Label = name };

            var functionBlock = _instructionParser.Parse(content);
            
            // Only the parsed objects are copied into the program. The label comes from the
            // program name, which is empty when there is no PROGRAM block.
            program.Objects.AddRange(functionBlock.Objects);

            return program;
        }
    }
}
