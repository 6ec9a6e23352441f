/*
 * Named target with a DoNotify flag; both properties raise change notifications.
 */
using Common.Library;

namespace IxvoNix.Core.ConcreteModels.MLG.OTS.Tracks
{
    public class NotifcationBinding : ObservableModel
    {
        private string targetName;
        public string TargetName { get => targetName; set => SetProperty(ref targetName, value); }

        private bool doNotify;
        public bool DoNotify { get => doNotify; set => SetProperty(ref doNotify, value); }

        public NotifcationBinding(string name)
        {
            TargetName = name;
        }

        /// <summary>
        /// Copies the name only, so DoNotify on the copy starts false.
        /// </summary>
        public NotifcationBinding Clone()
        {
            return new NotifcationBinding(TargetName);
        }
    }
}
