/*
 * Holds the tree form of a ladder network: a LadderTree keeps the start entry plus two arrays of
 * auxiliary variable definitions, and each LadderTreeEntry is a binary node exposed through INode
 * for generic tree consumers.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Library;
using IxvoNix.Logic.Ladder.Base;

namespace IxvoNix.Logic.Ladder.Resolving.Tree
{
    public class LadderTree
    {
        public LadderTreeEntry Start { get; }
        public AuxiliaryVariableDefinition<LadderTreeEntry>[] RVariables { get; }
        public AuxiliaryVariableDefinition<LadderTreeEntry>[] AVariables { get; }

        public LadderTree(LadderTreeEntry root,
                          IEnumerable<AuxiliaryVariableDefinition<LadderTreeEntry>> rVariables,
                          IEnumerable<AuxiliaryVariableDefinition<LadderTreeEntry>> aVariables)
        {
            Start = root;
            // Both sequences are copied into arrays here, so later changes to the caller's
            // collections are not seen.
            RVariables = rVariables.ToArray();
            AVariables = aVariables.ToArray();
        }
    }

    public class LadderTreeEntry : INode
    {
        public string Name { get; set; }
        public int ReductionId { get; set; }
        public LadderTreeEntry Left { get; set; }
        public LadderTreeEntry Right { get; set; }
        public EntryConnectionType ConnectionType { get; set; }
        public EntryType Type { get; set; }
        public LadderElement Target { get; set; }
        /// <summary>
        /// An entry counts as an auxiliary output or input exactly when the matching id differs
        /// from Guid.Empty.
        /// </summary>
        public bool IsAuxiliaryVariableOutput => AuxiliaryVariableOutputId != default;
        public bool IsAuxiliaryVariableInput => AuxiliaryVariableInputId != default;
        public System.Guid AuxiliaryVariableInputId { get; set; }
        public System.Guid AuxiliaryVariableOutputId { get; set; }

        INode INode.Left => Left;
        INode INode.Right => Right;
        /// <summary>
        /// Shows the target's header, falling back to Name when there is no target or its header is
        /// null.
        /// </summary>
        string INode.Text => Target?.Header ?? Name;

        /// <summary>
        /// Copies the scalar fields of an intermediate entry; Left and Right are not copied, so the
        /// caller links children afterwards.
        /// </summary>
        public LadderTreeEntry(IntermediateLadderTreeEntry baseEntry)
        {
            Name = baseEntry.Name;
            ConnectionType = baseEntry.ConnectionType;
            Type = baseEntry.Type;
            Target = baseEntry.Target;
            ReductionId = baseEntry.ReductionId;
            AuxiliaryVariableInputId = baseEntry.AuxiliaryVariableInputId;
            AuxiliaryVariableOutputId = baseEntry.AuxiliaryVariableOutputId;
        }

        /// <summary>
        /// Leaves every property at its default, so both auxiliary flags read false until an id is
        /// set.
        /// </summary>
        public LadderTreeEntry()
        {
        }
    }
}
