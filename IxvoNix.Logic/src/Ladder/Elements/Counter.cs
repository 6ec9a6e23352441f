/*
 * Counter function block that takes a 3-column by 5-row area. It has four coil inputs (CU, CD, R,
 * S) and three contact outputs (CV, QU, QD). The FunctionBlock constructor builds these pins by
 * calling the two factory overrides before any Counter constructor body runs. The factories
 * therefore cannot rely on Name, UpperLimit or other Counter state.
 */
using Newtonsoft.Json;
using IxvoNix.Logic.Ladder.Base;

namespace IxvoNix.Logic.Ladder.Elements
{
    public class Counter : FunctionBlock
    {
        public int Number { get; set; }

        public int UpperLimit { get; set; }

        /// <summary>
        /// Deserialization runs through base(), so the JsonIgnore pin arrays are rebuilt by the
        /// factories instead of being read from JSON.
        /// </summary>
        [JsonConstructor]
        private Counter()
            : base()
        {

        }

        public Counter(string counterTypeName)
        {
            this.Name = counterTypeName;
            this.ColumnsUsed = 3;
            this.RowsUsed = 5;
            this.UpperLimit = 0;
        }

        protected override LadderElement[] CreateOutputElementsCollection()
        {
            // Each Signal is a template with the composite-format placeholders {0} and {1}, which
            // are left to be filled in elsewhere.
            return new LadderElement[]
            {
                new NormallyOpenContact() { Header = "CV", Signal = "{0}{1}.CV"},
                new NormallyOpenContact() { Header = "QU", Signal = "{0}{1}.QU"},
                new NormallyOpenContact() { Header = "QD", Signal = "{0}{1}.QD"}
            };
        }

        protected override LadderElement[] CreateInputElementsCollection()
        {
            return new LadderElement[]
            {
                new Coil() { Header = "CU", Signal = "{0}{1}.CU"},
                new Coil() { Header = "CD", Signal = "{0}{1}.CD"},
                new Coil() { Header = "R", Signal = "{0}{1}.R"},
                new Coil() { Header = "S", Signal = "{0}{1}.S"}
            };
        }

    }
}
