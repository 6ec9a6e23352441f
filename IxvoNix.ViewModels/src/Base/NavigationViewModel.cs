/*
 * Holds the view model currently shown and switches it through a command. A request for null puts
 * a new DefaultViewModel in its place, so SelectedViewModel never becomes null through
 * ChangeSelectedViewModel.
 */
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Concrete;

namespace IxvoNix.ViewModels.Base
{
    public class NavigationViewModel : ViewModelBase
    {
        public ParameterizedRelayCommand<ViewModelBase> SwitchViewModelsCommand { get; }

        public ViewModelBase SelectedViewModel
        {
            get => selectedViewModel;
            set => SetProperty(ref selectedViewModel, value);
        }

        private ViewModelBase selectedViewModel = new DefaultViewModel();

        public NavigationViewModel()
        {
            // The command has no sender, so null is passed in its place.
            SwitchViewModelsCommand = new ParameterizedRelayCommand<ViewModelBase>((v) => ChangeSelectedViewModel(null, v));
            SelectedViewModel = new DefaultViewModel();
        }

        public void ChangeSelectedViewModel(object sender, ViewModelBase vm)
        {
            SelectedViewModel = vm ?? new DefaultViewModel();
        }
    }
}
