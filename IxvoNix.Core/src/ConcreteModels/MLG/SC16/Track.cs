/*
 * Track type used for SC16_MLG power tracks; it adds only constructors, with the protected one
 * marked for JSON.
 */
using Common.Library.Attributes;
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG.SC16
{
	public class Track : TrackBase
	{
		public Track(ConfigurationObject _parent, string _name, byte _address) : base(_parent, _name, _address)
		{
		}

		[JsonConstructor]
		protected Track()
		{
		}
	}
}
