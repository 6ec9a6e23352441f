/*
 * Maps the database columns Module_id, Description, LongDescription and Name onto properties.
 * GenericSafetyModule copies Description into Header, Name into Ident and LongDescription into
 * Description.
 */
using Common.Library.Attributes;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules
{
    [DatabaseObject]
    public class SafetyModuleIdentificator
    {
        [DatabaseColumn("Module_id")]
        public int Id { get; set; }
        [DatabaseColumn("Description")]
        public string Description { get; set; }
        [DatabaseColumn("LongDescription")]
        public string LongDescription { get; set; }
        [DatabaseColumn("Name")]
        public string Name { get; set; }

        public override string ToString()
        {
            return string.Format("ID: {0}, Name: {1}, LongDesc: {2}", Id, Name, LongDescription);
        }
    }
}
