using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Misc
{
    /// <summary>
    /// One help page: its title and the path of the HTML file that holds its text.
    /// </summary>
    public class HelpParagraph : ViewModelBase
    {
        private bool isSelected;

        public string Name { get; }

        public string FilePath { get; }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public HelpParagraph(string name, string filePath)
        {
            Name = name;
            FilePath = filePath;
        }
    }
}
