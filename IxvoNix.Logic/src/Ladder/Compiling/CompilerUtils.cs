/*
 * Flattens mixes of single instructions and instruction sequences into one array, keeping argument
 * order. Each overload turns a single instruction into a sequence with the AsEnumerable extension
 * from Common.Library, then joins the parts with LINQ Concat and copies them once with ToArray.
 */
using Common.Library;
using IxvoNix.Logic.Instructions.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Logic.Ladder.Compiling {
	public class CompilerUtils {
		/// <summary>
		/// By params rules, a caller passing an array gets that same array back rather than a copy,
		/// so later writes to either affect both.
		/// </summary>
		public static IInstruction[] ConcatInstructions(params IInstruction[] instructions) {
			return instructions;
		}

		public static IInstruction[] ConcatInstructions(IEnumerable<IInstruction> instructions1, IInstruction instruction2, IInstruction instruction3) {
			return instructions1.Concat(instruction2.AsEnumerable())
				.Concat(instruction3.AsEnumerable())
				.ToArray();
		}

		public static IInstruction[] ConcatInstructions(IEnumerable<IInstruction> instructions1, IInstruction instruction2) {
			return instructions1.Concat(instruction2.AsEnumerable())
				.ToArray();
		}

		public static IInstruction[] ConcatInstructions(IInstruction instruction1, IEnumerable<IInstruction> instructions2) {
			return instruction1.AsEnumerable()
				.Concat(instructions2)
				.ToArray();
		}

		public static IInstruction[] ConcatInstructions(IInstruction instruction1, IInstruction instruction2, IEnumerable<IInstruction> instructions3) {
			// The nested Concat gives the same order as a flat chain: instruction1, then
			// instruction2, then every item of instructions3.
			return instruction1.AsEnumerable()
				.Concat(instruction2.AsEnumerable().Concat(instructions3))
				.ToArray();
		}

		public static IInstruction[] ConcatInstructions(IEnumerable<IInstruction> instructions1, IInstruction instruction2, IEnumerable<IInstruction> instructions3) {
			return instructions1.Concat(instruction2.AsEnumerable().Concat(instructions3))
				.ToArray();
		}

		public static IInstruction[] ConcatInstructions(IEnumerable<IInstruction> instructions1, IInstruction instruction2, IEnumerable<IInstruction> instructions3, IInstruction instruction4) {
			return instructions1.Concat(instruction2.AsEnumerable())
				.Concat(instructions3)
				.Concat(instruction4.AsEnumerable())
				.ToArray();
		}

		/// <summary>
		/// Order of the output is instructions1, instruction2, instruction3, instructions4, then
		/// instruction5, matching the parameter order.
		/// </summary>
		public static IInstruction[] ConcatInstructions(IEnumerable<IInstruction> instructions1, IInstruction instruction2, IInstruction instruction3, IEnumerable<IInstruction> instructions4, IInstruction instruction5) {
			return instructions1.Concat(instruction2.AsEnumerable())
				.Concat(instruction3.AsEnumerable())
				.Concat(instructions4)
				.Concat(instruction5.AsEnumerable())
				.ToArray();
		}

		/// <summary>
		/// Sequences are enumerated only here, when ToArray runs, so a lazy sequence is evaluated
		/// once per call.
		/// </summary>
		public static IInstruction[] ConcatInstructions(IEnumerable<IInstruction> instructions1, IEnumerable<IInstruction> instructions2) {
			return instructions1.Concat(instructions2).ToArray();
		}
	}
}
