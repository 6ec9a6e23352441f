/*
 * Named group that wraps each given logic point in a new PointBinding, keeping their input order;
 * the sequence is enumerated once.
 */
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLG.MPW
{
    public class BindingGroup
    {
        public string Header { get; set; }
        public List<PointBinding> Points { get; set; }

        public BindingGroup(string header, IEnumerable<LogicPointDefinition> logicPoints)
        {
            Header = header;
            Points = logicPoints.Select(x => new PointBinding(x)).ToList();
        }
    }
}
