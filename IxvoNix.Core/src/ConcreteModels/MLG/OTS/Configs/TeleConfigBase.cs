/*
 * Header, telephone number and prefix shared by the center and user configs; each setter raises a
 * change notification through SetProperty.
 */
using Common.Library;

namespace IxvoNix.Core.ConcreteModels.MLG.OTS.Configs
{
    public abstract class TeleConfigBase : ObservableModel
    {
        private string header;
        private uint telephoneNumber;
        private ushort prefixNumber;

        public string Header { get => header; set => SetProperty(ref header, value); }
        public uint TelephoneNumber { get => telephoneNumber; set => SetProperty(ref telephoneNumber, value); }
        public ushort PrefixNumber { get => prefixNumber; set => SetProperty(ref prefixNumber, value); }
    }
}
