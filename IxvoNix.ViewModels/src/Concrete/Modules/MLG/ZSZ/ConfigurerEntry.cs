/*
 * Plain data holder pairing a module name with a byte address, case number and double flag.
 */
namespace IxvoNix.ViewModels.Concrete.Modules.MLG.ZSZ
{
    public class ConfigurerEntry
    {
        public string Module   { get; set; }
        public byte Address    { get; set; }
        public byte CaseNumber { get; set; }
        public bool IsDouble { get; set; }
    }
}
