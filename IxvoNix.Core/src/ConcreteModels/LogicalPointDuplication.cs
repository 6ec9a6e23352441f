/*
 * Observable copy of a logic point. It has its own negation flag, cancel flag and delay, next to
 * the name, number and description. Every setter goes through SetProperty from ObservableModel.
 */
using IxvoNix.Core.ConcreteModels.MLG;

namespace IxvoNix.Core.ConcreteModels
{
    public class LogicalPointDuplication : ObservableModel
    {
        private bool isNegation;
        public bool IsNegation
        {
            get { return isNegation; }
            set { SetProperty(ref isNegation, value); }
        }

        private bool canCancel;
        public bool CanCancel
        {
            get { return canCancel; }
            set { SetProperty(ref canCancel, value); }
        }

        private ushort delay;
        public ushort Delay
        {
            get { return delay; }
            set { SetProperty(ref delay, value); }
        }

        private string description;
        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        private byte number;
        public byte Number { get => number; set => SetProperty(ref number, value); }

        public LogicalPointDuplication() { }

        /// <summary>
        /// Copies name, number and description from the definition and sets IsNegation to false.
        /// CanCancel and Delay keep their defaults of false and 0. A null definition throws on the
        /// first property read.
        /// </summary>
        public LogicalPointDuplication(LogicPointDefinition pointDefinition)
        {
            Name = pointDefinition.Name;
            Number = pointDefinition.Number;
            Description = pointDefinition.Description;
            IsNegation = false;
        }
    }
}
