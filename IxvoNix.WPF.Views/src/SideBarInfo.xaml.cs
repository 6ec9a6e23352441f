using System.Windows.Controls;

namespace IxvoNix.WPF.Views
{
    /// <summary>
    /// The main window's side bar with the selected module's details; the main window folds it
    /// away when the configuration chooser opens.
    /// </summary>
    public partial class SideBarInfo : UserControl
    {
        public SideBarInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Folds the side bar in; the user opens it again with its header.
        /// </summary>
        public void HideExpander()
        {
            InfoExpander.IsExpanded = false;
        }
    }
}
