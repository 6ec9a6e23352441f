/*
 * An MPW track that also carries a power flag, which raises a change notification when it changes.
 */
using IxvoNix.Core.ConcreteModels.MPW;

namespace IxvoNix.ViewModels.Concrete.Modules.MPW
{
	public class PowerTrackViewModel : TrackViewModel
	{
		bool powerStatus;


		public bool PowerStatus
		{
			get
			{
				return powerStatus;
			}
			set
			{
				SetProperty(ref powerStatus, value);
			}
		}



		public PowerTrackViewModel(Track trackModel) : base(trackModel)
		{
		}
	}
}
