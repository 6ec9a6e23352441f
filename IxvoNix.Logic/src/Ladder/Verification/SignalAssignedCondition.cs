/*
 * Requires each coil and contact in columns 1 up to, but not including, the last column to carry a
 * signal in the address form the regex describes. Blank signals and badly formed signals throw
 * VerifierException with different messages.
 */
using IxvoNix.Logic.Ladder.Exceptions;
using IxvoNix.Logic.Ladder.Interfaces;
using System;
using System.Text.RegularExpressions;
using PLCCoil = IxvoNix.Logic.Ladder.Elements.Coil;

namespace IxvoNix.Logic.Ladder.Verification
{
    public class SignalAssignedCondition : ILadderVerifierCondition
    {
        private readonly Regex _signalRegex;

        public SignalAssignedCondition()
        {
            // Matches %, one character from the bracket class, one to three digits, a dot and a
            // final digit 0 to 7. For example, %Q12.7 passes and %I1.8 fails.
            _signalRegex = new Regex(@"\%[I|Q|M]\d{1,3}\.[0-7]{1}$", RegexOptions.Compiled);
        }

        public void Check(Base.LadderElement[,] diagramGrid)
        {
            for (int row = 0; row <= diagramGrid.GetUpperBound(0); row++)
            {
                for (int column = 1; column < diagramGrid.GetUpperBound(1); column++)
                {
                    if (diagramGrid[row, column] is PLCCoil || diagramGrid[row, column] is Elements.Contact)
                    {
                        var elem = diagramGrid[row, column];

                        if (String.IsNullOrWhiteSpace(elem.Signal))
                        {
                            throw new VerifierException($"Pole sygnał w elemencie nie może być puste. Kolumna {column}, rząd {row + 1}.");
                        }
                        else if (!_signalRegex.IsMatch(elem.Signal))
                        {
                            throw new VerifierException($"Pole sygnał nie zostało wypełnione lub ma nieprawidłowy format. Kolumna {column}, rząd {row + 1}.");
                        }
                    }
                }
            }
        }
    }
}
