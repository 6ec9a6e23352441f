/*
 * Holds one socket's identifier, which starts at 0, and a read-only header formed by appending
 * socketIdent directly to "Złącze" with no separator. For example, "A" gives "ZłączeA".
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    public class ModuleSocket:ObservableModel
    {
        private ushort identificator;
        public ushort Identificator
        {
            get => identificator;
            set => SetProperty(ref identificator, value);
        }

        public string Header { get; }

        public ModuleSocket(string socketIdent)
        {
            Header = "Złącze" + socketIdent;
            Identificator = 0;
        }
    }
}
