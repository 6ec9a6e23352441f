/*
 * Holds a named measurement value and its unit, and formats them for display.
 */
namespace IxvoNix.ViewModels.Events
{
    public class EventParameter
    {
        public EventParameter(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public float Value { get; set; }
        public string Unit { get; set; }

        public override string ToString()
        {
            // NaN shows as "--"; otherwise 2 to 4 decimals, e.g. 1.5 with unit "V" gives "1.50 V".
            if (!float.IsNaN(Value))
                return $"{Value:0.00##} {Unit}";
            else
                return "--";
        }
    }
}
