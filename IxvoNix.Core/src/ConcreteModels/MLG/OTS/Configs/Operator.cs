/*
 * Row type whose properties are each mapped by attribute to the database column of the same name.
 */
using Common.Library.Attributes;

namespace IxvoNix.Core.ConcreteModels.MLG.OTS.Configs
{
    [DatabaseObject]
    public class Operator
    {
        [DatabaseColumn("Id")]
        public int Id { get; set; }
        [DatabaseColumn("Name")]
        public string Name { get; set; }
        [DatabaseColumn("Prefix")]
        public ushort Prefix { get; set; }
        [DatabaseColumn("Number")]
        public uint Number { get; set; }
    }
}
