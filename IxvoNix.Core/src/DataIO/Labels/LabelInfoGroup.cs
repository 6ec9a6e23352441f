using System.Collections.Generic;

namespace IxvoNix.Core.DataIO.Labels
{
    /// <summary>
    /// The labels read for one module, in sheet order; ModuleId is the module number they belong to.
    /// </summary>
    public class LabelInfoGroup
    {
        public int ModuleId { get; set; }
        public IEnumerable<LabelInfo> Infos { get; set; }
    }
}
