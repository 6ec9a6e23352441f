/*
 * Describes one user-configurable event. Number is fixed, Name starts as "PLC-USR", and
 * Description starts with the number appended; for example, 3 gives "Zdarzenie konfigurowalne 3".
 * Both can be changed later.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules
{
    public class UserEventDefinition : ObservableModel
    {
        public int Number { get; }

        private string name;
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        private string description;
        public string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }

        public UserEventDefinition(int number)
        {
            Number = number;
            Name = "PLC-USR";
            Description = $"Zdarzenie konfigurowalne {number}";
        }
    }
}
