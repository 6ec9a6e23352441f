namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    /// <summary>
    /// One of the device's comparators, shown by its header.
    /// </summary>
    public class ComparatorConfiguration : ObservableModel
    {
        public string Header { get; set; }

        public ComparatorConfiguration(string header)
        {
            Header = header;
        }
    }
}
