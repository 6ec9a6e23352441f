using Common.Library;
using IxvoNix.Core.Interfaces;

namespace IxvoNix.Core.ConcreteModels.MLG.ZSZ
{
    /// <summary>
    /// A class that represents a setter of alarm state when there are some action happen.
    /// </summary>
    /// <seealso cref="IxvoNix.Core.Interfaces.IUsesLogicPointsDuplication" />
    public class AlarmConfiguration : IUsesLogicPointsDuplication
    {
        public string Name { get; }

        public string Header { get; }

        public IManagesLogicPointsDuplications Parent { get; }
        
        public SafeObservableCollection<LogicalPointDuplication> LogicalPointDuplications { get; set; }

        public AlarmConfiguration(IManagesLogicPointsDuplications manager, string name,string header)
        {
            Parent = manager;
            Name = name;
            Header = header;

            // The list starts empty, and Parent is stored without a null check.
            LogicalPointDuplications = new SafeObservableCollection<LogicalPointDuplication>();
        }
    }
}
