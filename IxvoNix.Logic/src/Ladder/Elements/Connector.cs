/*
 * A ladder element holding one connector kind, set through the base SetProperty helper and
 * defaulting to Line_0_2.
 */
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Ladder.Base;

namespace IxvoNix.Logic.Ladder.Elements
{
    public class Connector : LadderElement
    {
        private ConnectorType type;
        public ConnectorType Type
        {
            get => type;
            set => SetProperty(ref type, value, "Type");
        }

        public Connector()
        {
            // Assigning the property rather than the field sends the default through SetProperty
            // too.
            Type = ConnectorType.Line_0_2;
        }
    }
}
