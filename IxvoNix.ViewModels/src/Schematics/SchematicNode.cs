/*
 * Holds one schematic node's display data (state, type, open flag and label) as properties whose
 * setters go through SetProperty, and offers one shared Empty node as a placeholder.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Schematics.Enums;
using IxvoNix.ViewModels.Schematics.Interfaces;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Schematics
{
    public class SchematicNode : ObservableModel, ISchematicNode
    {
        /// <summary>
        /// Created once and returned by Empty, so every placeholder slot refers to this same
        /// object, and setting its Type or Label would show in all of them.
        /// </summary>
        private static readonly SchematicNode _emptyNode = new SchematicNode();
        public static SchematicNode Empty => _emptyNode;

        private NODE_STATE state;
        public NODE_STATE State
        {
            get { return state; }
            private set { SetProperty(ref state, value); }
        }

        private NODE_TYPE type;
        public NODE_TYPE Type
        {
            get => type;
            set { SetProperty(ref type, value); }
        }

        public IList<PrimitiveTypeBindingHelper<bool>> AdditionalStates { get; private set; }

        private bool isOpen;
        public bool IsOpen
        {
            get { return isOpen; }
            private set { SetProperty(ref isOpen, value); }
        }


        private string label;
        public string Label
        {
            get => label;
            set { SetProperty(ref label, value); }
        }
    }
}
