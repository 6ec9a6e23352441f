using System;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Models;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Compiling;
using IxvoNix.Logic.Ladder.Resolving;
using IxvoNix.Logic.Ladder.Verification;
using IxvoNix.Logic.Models;

namespace IxvoNix.Logic.Ladder
{
    /// <summary>
    /// Translates a diagram the way the editor compiles it: verified, resolved into subtrees and
    /// compiled, over a table holding the diagram's own symbols only.
    /// </summary>
    public partial class MazeAlgorithmLadderTranslator
    {
        public IInstruction[] Compile(LadderElement[,] program)
        {
            new GeneralLadderVerifier().Verify(program);
            return new LadderCompiler(new SymbolTable(Array.Empty<Memory>())).Compile(new Resolver().Resolve(program));
        }
    }
}
