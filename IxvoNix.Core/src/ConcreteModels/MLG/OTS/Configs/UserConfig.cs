/*
 * Per-user notification settings on top of the shared header and phone fields. They hold a user
 * name, an SMS delay, two notify flags, and separate input and output notification lists.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.OTS.Tracks;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLG.OTS.Configs
{
    public class UserConfig : TeleConfigBase
    {
        private string userName;
        private ushort smsDelayTime;
        private bool doNotifyConstSignal;
        private bool doNotifyTempSignal;
        private List<NotifcationBinding> inputsNotificationList;
        private List<NotifcationBinding> outputsNotificationList;

        public string UserName { get => userName; set => SetProperty(ref userName, value); }
        public ushort SMSDelayTime { get => smsDelayTime; set => SetProperty(ref smsDelayTime, value); }
        public bool DoNotifyConstSignal { get => doNotifyConstSignal; set => SetProperty(ref doNotifyConstSignal, value); }
        public bool DoNotifyTempSignal { get => doNotifyTempSignal; set => SetProperty(ref doNotifyTempSignal, value); }
        public List<NotifcationBinding> InputsNotificationList { get => inputsNotificationList; set => SetProperty(ref inputsNotificationList, value); }
        public List<NotifcationBinding> OutputsNotificationList { get => outputsNotificationList; set => SetProperty(ref outputsNotificationList, value); }

        public UserConfig(string header, IEnumerable<NotifcationBinding> inputsNotifications, IEnumerable<NotifcationBinding> outputsNotifications)
        {
            Header = header;
            // Each binding is cloned, so users never share binding objects. Clone keeps only
            // TargetName, so every copy starts with DoNotify false, even when the source had it
            // true.
            InputsNotificationList = new List<NotifcationBinding>(inputsNotifications.Select(x => x.Clone()));
            OutputsNotificationList = new List<NotifcationBinding>(outputsNotifications.Select(x => x.Clone()));
        }
    }
}
