using IxvoNix.Core.AccessLevel.Interfaces;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    /// <summary>
    /// One user of the device's own user list: a name, a numeric PIN kept as text (empty when
    /// the user has none) and an access level. Header is only the label of the list entry.
    /// </summary>
    public class CZAZNTUser : ObservableModel, IDeviceUser
    {
        private string name = string.Empty;
        private string pin = string.Empty;
        private CZAZNTUserLevel level;

        public string Header { get; set; }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public string Pin
        {
            get => pin;
            set => SetProperty(ref pin, value);
        }

        public CZAZNTUserLevel Level
        {
            get => level;
            set => SetProperty(ref level, value);
        }

        string IDeviceUser.Login => Name;

        int IDeviceUser.Level => (int)Level;

        public CZAZNTUser(string header)
        {
            Header = header;
        }
    }
}
