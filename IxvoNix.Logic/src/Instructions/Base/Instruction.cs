/*
 * Holds one parsed instruction behind IInstruction as a mutable set of flags and values, with no
 * checks between them; ToString prints only the name and the argument.
 */
using System;
using IxvoNix.Logic.Instructions;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Tools;

namespace IxvoNix.Logic.Instructions.Base
{
    public class Instruction : IInstruction
    {
        public int Code { get; set; }

        public bool Negated { get; set; }

        public bool Bracket { get; set; }

        public bool Const { get; set; }

        public bool TrueOnly { get; set; }

        public int Type { get; set; }

        public int Argument { get; set; }

        public string Name { get; set; }

        public string Label { get; set; }

        public bool HasLabel { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// Every flag is ignored here, so Name "LD" with Argument 5 prints "LD 5", and its negated
        /// form prints the same.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}", Name, Argument);
        }
    }
}
