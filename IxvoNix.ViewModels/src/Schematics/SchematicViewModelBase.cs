/*
 * Base for schematic view models: it keeps a fixed list of 16 node slots, fills them with the
 * shared empty node at construction and again in ResetNodes, and leaves ChangeSchematic to
 * subclasses.
 */
using System.Linq;
using Common.Library;
using IxvoNix.Core;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Schematics.Enums;
using IxvoNix.ViewModels.Schematics.Interfaces;

namespace IxvoNix.ViewModels.Schematics
{
    public abstract class SchematicViewModelBase : ViewModelBase
    {
        public SchematicViewModelBase()
        {
            Nodes = new SafeObservableCollection<ISchematicNode>(Enumerable.Repeat(SchematicNode.Empty, CAPACITY_OF_NODES_COLLECTION));
        }

        private const int CAPACITY_OF_NODES_COLLECTION = 16;


        private SafeObservableCollection<ISchematicNode> nodes;
        public SafeObservableCollection<ISchematicNode> Nodes
        {
            get { return nodes; }
            private set { SetProperty(ref nodes, value); }
        }

        /// <summary>
        /// Swaps in a whole new collection rather than editing the old one, so the change goes
        /// through SetProperty on Nodes.
        /// </summary>
        protected void ResetNodes()
        {
            Nodes = new SafeObservableCollection<ISchematicNode>(Enumerable.Repeat(SchematicNode.Empty, CAPACITY_OF_NODES_COLLECTION));
        }

        public abstract void ChangeSchematic(int schematicNum);
    }
}
