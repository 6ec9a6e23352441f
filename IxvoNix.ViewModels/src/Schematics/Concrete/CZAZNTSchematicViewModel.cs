using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Schematics;
using System;
using System.ComponentModel;

namespace IxvoNix.ViewModels.Schematics.Concrete
{
    /// <summary>
    /// View model for the CZAZNT and CZAZST module schematics.
    /// </summary>
    public class CZAZNTSchematicViewModel : SchematicViewModelBase
    {
        #region Properties
        private bool canDisplaySchematic;

        /// <summary>
        /// Indicates whether there is schematic available for a given scheme type.
        /// </summary>
        public bool CanDisplaySchematic
        {
            get 
            { 
                return canDisplaySchematic; 
            }
            private set 
            { 
                SetProperty(ref canDisplaySchematic, value); 
            }
        }
        #endregion Properties

        #region Fields
        private readonly CZAZNTViewModel _parent;
        private readonly CZAZNT_MLG _concreteConfObj;
        #endregion Fields
        #region Constructors

        /// <summary>
        /// Returns a new instance of <see cref="CZAZNTSchematicViewModel"/>.
        /// </summary>
        public CZAZNTSchematicViewModel(ModuleBaseViewModel parent)
        {
            // Only a CZAZNTViewModel parent is accepted. Any other type fails immediately with
            // ArgumentException.
            _parent = parent as CZAZNTViewModel ?? throw new ArgumentException("Invalid parent type.");
            _concreteConfObj = _parent.ConfObj as CZAZNT_MLG;

            _concreteConfObj.FieldParameters.PropertyChanged += (sender, e) =>
            {
                HandlePropertyChanged(e);
            };

            // The initial schematic is built from the current SchematicKey. Later changes arrive
            // through the PropertyChanged subscription.
            ChangeSchematic((int)_concreteConfObj.FieldParameters.SchematicKey);
        }
        #endregion Constructors

        #region Private Methods
        private void HandlePropertyChanged(PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SchematicKey")
            {
                ChangeSchematic((int)_concreteConfObj.FieldParameters.SchematicKey);
            }
        }
        #endregion Private methods

        #region Public Methods
        /// <summary>
        /// Changes the scheme being displayed.
        /// </summary>
        /// <param name="schematicNum">The number of the scheme to be displayed.</param>
        public override void ChangeSchematic(int schematicNum)
        {
            // Only key 22 has a drawable schematic. Every other value sets CanDisplaySchematic to
            // false and leaves Nodes as it was.
            switch ((ushort)schematicNum)
            {
                case // BAZM
                     22:
                    CreateNodesForC2Schematic();
                    break;
                default:
                    CanDisplaySchematic = false;
                    break;
            }
        }
        #endregion Public methods

        #region Methods

        /// <summary>
        /// Fills <see cref="Nodes"/> with swinghes necessary to display C2 scheme.
        /// </summary>
        private void CreateNodesForC2Schematic()
        {
            CanDisplaySchematic = true;
            // Reuses the parent's node instances, with indices 0, 1 and 10 mapped to slots 0, 1
            // and 2, so AvailableNodes must hold at least 11 entries.
            Nodes[0] = _parent.AvailableNodes[0];
            Nodes[1] = _parent.AvailableNodes[1];
            Nodes[2] = _parent.AvailableNodes[10];
        }
        #endregion Methods
    }
}
