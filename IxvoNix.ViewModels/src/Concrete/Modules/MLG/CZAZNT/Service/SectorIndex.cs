
/*
 * Row of the CZAZNT_STRUCTURES table, mapped by column attributes to a sector's Index and display
 * Name.
 */
namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Service
{
    [global::Common.Library.Attributes.DatabaseObject]
    public class SectorIndex
    {
        [global::Common.Library.Attributes.DatabaseColumn("Index")]
        public string Index { get; set; }

        [global::Common.Library.Attributes.DatabaseColumn("Name")]
        public string Name { get; set; }
    }
}
