namespace IxvoNix.Core.DataIO.Labels
{
    /// <summary>
    /// One row of the labels sheet: its index, the module number and name, the address, the
    /// label type (number and name, see <see cref="LABEL_TYPE"/>) and the label text.
    /// </summary>
    public class LabelInfo
    {
        public int Index { get; set; }
        public int IdentificatorNumber { get; set; }
        public string Identificator { get; set; }
        public int Address { get; set; }
        public int TypeNumber { get; set; }
        public string Type { get; set; }
        public string Content { get; set; }
    }
}
