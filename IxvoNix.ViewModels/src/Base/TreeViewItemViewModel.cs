/*
 * Describes a generic tree node with a header, an arbitrary represented object and child nodes. A
 * newly constructed node has an empty child list and the header "Root".
 */
using Common.Library;

namespace IxvoNix.ViewModels.Base
{
    public class TreeViewItemViewModel : ViewModelBase
    {
        private string header;
        private object representedObject;
        private SafeObservableCollection<TreeViewItemViewModel> children;
        public string Header
        {
            get => header;
            set => SetProperty(ref header, value);
        }
        public object RepresentedObject
        {
            get => representedObject;
            set => SetProperty(ref representedObject, value);
        }
        public SafeObservableCollection<TreeViewItemViewModel> Children
        {
            get => children;
            set => SetProperty(ref children, value);
        }

        public TreeViewItemViewModel()
        {
            Children = new SafeObservableCollection<TreeViewItemViewModel>();
            Header = "Root";
        }
    }
}
