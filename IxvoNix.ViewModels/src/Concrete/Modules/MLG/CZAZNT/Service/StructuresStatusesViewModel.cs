/*
 * Shows the parent's sector write statuses, filtered by three commands into all sectors, written
 * ones (Prop true) or not-written ones. Each command replaces Structures with a new array taken
 * from the parent's ServiceData.SectorStatuses. The binding objects are shared, but a filtered
 * list does not change when a status flips until a command runs again. The constructor throws
 * ArgumentNullException for a null parent and starts with the unfiltered list.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using System;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Service
{
    public class StructuresStatusesViewModel : ViewModelBase
    {
        private NamedBinding<bool>[] structures;
        private readonly CZAZNTViewModel _parentViewModel;

        /// <summary>
        /// [Name, WriteStatus]
        /// </summary>
        public NamedBinding<bool>[] Structures
        {
            get => structures;
            private set
            {
                SetProperty(ref structures, value);
            }
        }

        public RelayCommand ShowWrittenOnlyCommand { get; }
        public RelayCommand ShowNotWrittenOnlyCommand { get; }
        public RelayCommand ShowAllCommand { get; }

        public StructuresStatusesViewModel(CZAZNTViewModel viewModel)
        {
            _parentViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            ShowAllCommand = new RelayCommand(ShowAllStructures);
            ShowNotWrittenOnlyCommand = new RelayCommand(ShowNotWrittenStructures);
            ShowWrittenOnlyCommand = new RelayCommand(ShowWrittenStructures);
            // Runs after the parent is stored, because every filter reads the parent's
            // ServiceData.
            ShowAllStructures();
        }

        private void ShowWrittenStructures()
        {
            Structures = _parentViewModel.ServiceData.SectorStatuses.Where(x => x.Prop).ToArray();
        }

        private void ShowNotWrittenStructures()
        {
            Structures = _parentViewModel.ServiceData.SectorStatuses.Where(x => !x.Prop).ToArray();
        }

        private void ShowAllStructures()
        {
            Structures = _parentViewModel.ServiceData.SectorStatuses.ToArray();
        }
    }
}
