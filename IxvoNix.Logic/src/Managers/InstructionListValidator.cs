/*
 * Checks a compiled instruction list before use: Check walks the ILOperation items and throws
 * LogicInvalidException when an operation whose code equals ST_INSTRUCTION_CODE has a
 * RelativeAddress operand. Check either returns true or throws; it never returns false.
 */
using System.Linq;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Exceptions;
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Interfaces;
using IxvoNix.Logic.Models;

namespace IxvoNix.Logic.Managers
{
    // application validators to avoid any unwanted errors in critical applications
    public class InstructionListValidator : IInstructionListValidator
    {
        private const int ST_INSTRUCTION_CODE = 0x02;

        public bool Check(ILObject[] instructions)
        {
            CheckCodeDoesNotWriteToInputs(instructions);

            return true;
        }

        private void CheckCodeDoesNotWriteToInputs(ILObject[] instructions)
        {
            foreach (var instruction in instructions.OfType<ILOperation>())
            {
                // OfType skips items that are not ILOperation, and the first matching operation
                // ends the scan with the exception.
                if (instruction.Operation.Code == ST_INSTRUCTION_CODE &&
                    instruction.Parameter.OperandType == OperandType.RelativeAddress)
                {
                    throw new LogicInvalidException("Operacja zapisania do wejścia jest niepoprawna.");
                }
            }
        }
    }
}
