/*
 * Runs a fixed list of grid conditions in sequence. The first one that throws VerifierException
 * stops the rest, so only one fault is reported per call.
 */
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Interfaces;
using IxvoNix.Logic.Ladder.Verification;

namespace IxvoNix.Logic.Ladder.Verification
{
    public class GeneralLadderVerifier : ILadderVerifier
    {
        private readonly ILadderVerifierCondition[] _conditions;

        public GeneralLadderVerifier()
        {
            // This order decides which message the user sees first.
            _conditions = new ILadderVerifierCondition[] { new AtLeastOneCoilCondition(), new NoContactsAfterCoilCondition(), new NoLooseConnectionCondition(), new SignalAssignedCondition() };
        }

        public void Verify(LadderElement[,] diagramGrid)
        {
            foreach (var condition in _conditions)
            {
                condition.Check(diagramGrid);
            }
        }
    }
}
