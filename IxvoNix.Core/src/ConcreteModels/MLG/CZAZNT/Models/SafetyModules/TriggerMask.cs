/*
 * Holds a trigger mask's description, optional name and index. Every constructor chains to the
 * first, so Description is always assigned, Index defaults to 0, and Name stays null unless the
 * three-argument form is used.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules
{
    public class TriggerMask : ObservableModel
    {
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

        public int Index { get; set;}

        public TriggerMask(string description) 
        {
            Description = description;
        }

        public TriggerMask(string description, int index) : this(description)
        {
            Index = index;
        }

        public TriggerMask(string description, string name, int index) : this(description)
        {
            Index = index;
            Name = name;
        }

        /// <summary>
        /// Name is left out, so two masks differing only by Name print the same.
        /// </summary>
        public override string ToString()
        {
            return $"D: {Description}; I: {Index};";
        }
    }
}
