/*
 * An instruction-list function: a name, labels, variables and body instructions.
 */
using System.Linq;
using Common.Library;
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Models;
using IxvoNix.Logic.Instructions.Models.Symbols;

namespace IxvoNix.Logic.Instructions.Models.InstructionList
{
    public class ILFunction : ILObject
    {
        public string Name { get; set; }
        public Label[] Labels { get; set; }
        public Variable[] Variables { get; set; }
        public ILObject[] Instructions { get; set; }

        /// <summary>
        /// Variables and Labels are copied through Cloner, and Instructions through their own
        /// DeepClone. If any of the three arrays is null, Select throws ArgumentNullException.
        /// </summary>
        public override ILObject DeepClone()
        {
            return new ILFunction
            {
                Name = Name,
                Variables = Variables.Select( x => Cloner.DeepClone( x ) ).ToArray( ),
                Instructions = Instructions.Select( i => i.DeepClone( ) ).ToArray( ),
                Labels = Labels.Select( i => Cloner.DeepClone( i ) ).ToArray( )
            };
        }
    }
}
