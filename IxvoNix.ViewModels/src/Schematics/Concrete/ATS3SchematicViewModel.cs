using IxvoNix.ViewModels.Schematics.Concrete.Nodes;

namespace IxvoNix.ViewModels.Schematics.Concrete
{
    /// <summary>
    /// View model for ATS3 shcematics
    /// Note: For now this only returns a pseudo-scheme
    /// </summary>
    public class ATS3SchematicViewModel : SchematicViewModelBase
    {
        #region Constructors
        /// <summary>
        /// Returns a new instance of <see cref="ATS3SchematicViewModel"/>
        /// Note: For now this only returns a pseudo-scheme 
        /// </summary>
        public ATS3SchematicViewModel()
        {
            // Sample scheme
            Nodes[0] = new ATSSchematicNode("Transformator Tr1");
            // These fixed labels fill nodes 0 to 4 and are not taken from any configuration
            // object.
            Nodes[1] = new ATSSchematicNode("Wyłącznik Q1");
            Nodes[2] = new ATSSchematicNode("Wyłącznik Q3");
            Nodes[3] = new ATSSchematicNode("Transformator Tr2");
            Nodes[4] = new ATSSchematicNode("Wyłącznik Q2");
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Change the shown schematic
        /// Note: Currently does nothing
        /// </summary>
        /// <param name="schematicNum"></param>
        public override void ChangeSchematic(int schematicNum)
        {
        }
        #endregion Public Methods
    }
}
