/*
 * Builds a fixed-size list of logic point bindings with one slot per point index. Slots whose
 * index matches one of the manager's output definitions get that definition, and the rest stay as
 * index-only placeholders. It also exposes a command that switches the manager's logic points
 * observer on or off.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Interfaces;
using IxvoNix.ViewModels.Misc;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace IxvoNix.ViewModels.LogicPoints.Controllers
{
    public class LogicPointsController : ObservableModel
    {
        private const int NUMBER_OF_ALL_LOGIC_POINTS = 256;

        private IManagesLogicPoints _manager;
        private int _numberOfLogicPoints;

        public LogicPointsController(IManagesLogicPoints manager, int numberOfLogicPoints = NUMBER_OF_ALL_LOGIC_POINTS)
        {
            _manager = manager;
            // Assigned before the bindings are built, since placeholder generation reads this
            // count.
            _numberOfLogicPoints = numberOfLogicPoints;

            Bindings = CreateBindingsCollection(manager.LogicPointDefinitionsOutputs);
            ToggleObservingLogicPointsCommand = new ParameterizedRelayCommand<bool>(ToggleLogicPointsObserver);
        }

        private ObservableCollection<LogicPointBinding> bindings;
        public ObservableCollection<LogicPointBinding> Bindings
        {
            get { return bindings; }
            set { SetProperty(ref bindings, value); }
        }

        public ParameterizedRelayCommand<bool> ToggleObservingLogicPointsCommand { get; }
        
        private void ToggleLogicPointsObserver(bool targetState)
        {
            if (targetState)
                _manager.LogicPointsObserver.ToggleActive(true);
            else
                _manager.LogicPointsObserver.ToggleActive(false);
        }

        private ObservableCollection<LogicPointBinding> CreateBindingsCollection(IList<LogicPointDefinition> outputPointsDefinitions)
        {
            // Materializes the lazy placeholder sequence into an indexable list so slots can be
            // replaced by number.
            var emptyBindings = new List<LogicPointBinding>(GenerateEmptyBindings());
            foreach(var definition in outputPointsDefinitions)
            {
                // The definition number indexes directly into the slots, so number 5 replaces slot
                // 5. A number at or above the slot count throws, and a duplicate number keeps the
                // later definition.
                emptyBindings[(int)definition.Number] = new LogicPointBinding(definition);
            }

            return new ObservableCollection<LogicPointBinding>(emptyBindings);
        }

        private IEnumerable<LogicPointBinding> GenerateEmptyBindings()
        {
            for(int i = 0; i < _numberOfLogicPoints; i++)
            {
                yield return new LogicPointBinding(i);
            }
        }
    }
}
