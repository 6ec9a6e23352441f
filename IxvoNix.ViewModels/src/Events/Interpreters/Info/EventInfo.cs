/*
 * Database-mapped lookup row that ties a module id and a Fun/Inf pair to a description text. The
 * interpreter matches these against a report's ident, Fun and Code.
 */
using Common.Library.Attributes;

namespace IxvoNix.ViewModels.Events.Interpreters.Info
{
    [DatabaseObject]
    public class EventInfo
    {
        [DatabaseColumn(nameof(ModuleId))]
        public int ModuleId { get; set; }
        [DatabaseColumn(nameof(Fun))]
        public int Fun { get; set; }
        [DatabaseColumn(nameof(Inf))]
        public int Inf { get; set; }
        [DatabaseColumn(nameof(Description))]
        public string Description { get; set; }
    }
}
