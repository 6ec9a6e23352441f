/*
 * Defines ProgramLocation, an immutable row and column pair, and declares
 * MazeAlgorithmLadderTranslator as a partial ILadderCompiler implementation.
 */
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Elements;

namespace IxvoNix.Logic.Ladder
{
    public struct ProgramLocation
    {
        public int Row { get; }
        public int Column { get; }

        public ProgramLocation(int row, int column)
        {
            Row = row;
            Column = column;
        }
    }


    public partial class MazeAlgorithmLadderTranslator : Interfaces.ILadderCompiler
    {
    }
}
