using IxvoNix.ViewModels.Base;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Misc
{
    /// <summary>
    /// One group of help pages in the documentation window, with its paragraphs in display order.
    /// </summary>
    public class HelpGroup : ViewModelBase
    {
        private bool isSelected;

        public string Name { get; }

        public List<HelpParagraph> Paragraphs { get; }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public HelpGroup(string name, List<HelpParagraph> paragraphs)
        {
            Name = name;
            Paragraphs = paragraphs ?? new List<HelpParagraph>();
        }
    }
}
