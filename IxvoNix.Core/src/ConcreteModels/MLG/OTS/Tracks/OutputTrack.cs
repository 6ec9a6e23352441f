/*
 * Output track with a short name and two flags, negated and normally closed; both flags are false
 * until set.
 */
using Common.Library.Attributes;

namespace IxvoNix.Core.ConcreteModels.MLG.OTS.Tracks
{
    public class OutputTrack : TrackBase
    {
        private string shortName;
        private bool isNegated;
        private bool isNormallyClosed;

        public string ShortName { get => shortName; set => SetProperty(ref shortName, value); }

        public bool IsNegated { get => isNegated; set => SetProperty(ref isNegated, value); }

        public bool IsNormallyClosed { get => isNormallyClosed; set => SetProperty(ref isNormallyClosed, value); }

        public OutputTrack(ConfigurationObject parent, string name, byte address) : base(parent, name, address)
        {
            // Address 3 gives "WY3". This is only the starting value, and ShortName can be changed
            // afterwards.
            ShortName = $"WY{address}";
        }
    }
}
