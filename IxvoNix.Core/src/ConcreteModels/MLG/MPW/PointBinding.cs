/*
 * Pairs one logic point with a TrackState flag; both properties raise change notifications.
 * BindingGroup creates one of these for each point it is given.
 */
using Common.Library;

namespace IxvoNix.Core.ConcreteModels.MLG.MPW
{
    public class PointBinding : ObservableModel
    {

        private LogicPointDefinition logicPoint;
        private bool trackState;

        public LogicPointDefinition LogicPoint { get => logicPoint; set => SetProperty(ref logicPoint, value); }
        public bool TrackState { get => trackState; set => SetProperty(ref trackState, value); }


        public PointBinding(LogicPointDefinition logicPoint)
        {
            LogicPoint = logicPoint;
        }
    }
}
