/*
 * Gives MPW measurement tracks their own type; it adds nothing to TrackViewModel.
 */
using IxvoNix.Core.ConcreteModels.MPW;

namespace IxvoNix.ViewModels.Concrete.Modules.MPW
{
	public class MeasurementTrackViewModel : TrackViewModel
	{
		public MeasurementTrackViewModel(Track trackModel) : base(trackModel)
		{
		}
	}
}
