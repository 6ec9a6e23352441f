/*
 * Base for function blocks that span several grid cells. Its constructor fills InputElements and
 * OutputsElements from the two abstract factories, before the body of any derived constructor
 * runs. The pin arrays are JsonIgnore, so every construction, including deserialization, produces
 * them from the factories. ColumnsUsed, RowsUsed and Name are serialized.
 */
using Newtonsoft.Json;
using IxvoNix.Logic.Ladder.Base;

namespace IxvoNix.Logic.Ladder.Elements
{
    public abstract class FunctionBlock : LadderElement
    {
        public int ColumnsUsed { get; set; }

        public int RowsUsed { get; set; }

        [JsonIgnore]
        public LadderElement[] InputElements { get; set; }

        [JsonIgnore]
        public LadderElement[] OutputsElements { get; set; }

        public string Name { get; set; }

        protected abstract LadderElement[] CreateOutputElementsCollection();
        protected abstract LadderElement[] CreateInputElementsCollection();

        public FunctionBlock()
        {
            InputElements = CreateInputElementsCollection();
            OutputsElements = CreateOutputElementsCollection();
        }
    }
}
