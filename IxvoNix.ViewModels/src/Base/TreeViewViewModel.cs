/*
 * Holds a bindable tree root. The constructor creates an empty root, so Root is set from the
 * start, and replacing it raises change notification.
 */
namespace IxvoNix.ViewModels.Base
{
    public class TreeViewViewModel : ViewModelBase
    {
        private TreeViewItemViewModel root;
        public TreeViewItemViewModel Root
        {
            get => root;
            set => SetProperty(ref root, value);
        }

        public  TreeViewViewModel()
        {
            Root = new TreeViewItemViewModel();
        }
    }
}
