using Common.Library.Attributes;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    /// <summary>
    /// A status signal of the device automation, a row of the table CZAZNT_AUTOMATION_STATUSES:
    /// Index is its bit in the automation status word and in the recorder trigger mask. Value is
    /// its last state read from the device.
    /// </summary>
    [DatabaseObject]
    public class AutomationStatus : ObservableModel
    {
        private bool currentValue;

        [DatabaseColumn("Index")]
        public int Index { get; set; }

        [DatabaseColumn("Description")]
        public string Description { get; set; }

        public bool Value
        {
            get => currentValue;
            set => SetProperty(ref currentValue, value);
        }
    }
}
