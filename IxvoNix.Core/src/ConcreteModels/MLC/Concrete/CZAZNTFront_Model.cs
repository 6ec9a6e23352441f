/*
 * Front panel model built on ZBase that adds a digital output page limit and a list of LED groups,
 * which the main constructor starts empty. Reading raw pages is left entirely to ZBase.
 * Translate() produces no pages and returns null, and the panel reports no logic point managers.
 */
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLC.Concrete
{
    public class CZAZNTFront_Model : ZBase, IHasLEDs, IManagesLogicPointsDuplications
    {
        private byte maxDOPage;
        private List<LEDGroup> ledGroups;

        /// <summary>
        /// Maksymalna strona wyjsc cyfrowych
        /// </summary>
        public byte MaxDOPage
        {
            get => maxDOPage;
            set => SetProperty(ref maxDOPage, value);
        }

        public List<LEDGroup> LEDGroups
        {
            get => ledGroups;
            set => SetProperty(ref ledGroups, value);
        }

        /// <summary>
        /// Starts with an empty configuration group list and no LED groups.
        /// </summary>
        public CZAZNTFront_Model(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent)
        {
            this.Configuration = new List<IxvoNix.Core.Data.ModbusDataObjects.DataGroup>();
            this.LEDGroups = new List<LEDGroup>();
        }

        [JsonConstructor]
        protected CZAZNTFront_Model() : base()
        {

        }

        #region inherited methods
        public override void Translate(List<byte[]> rawData)
        {
            base.Translate(rawData);
        }

        /// <summary>
        /// Returns null rather than a page list, so callers receive no pages from this model.
        /// </summary>
        public override List<byte[]> Translate()
        {
            return null;
        }
        #endregion

        public IEnumerable<IUsesLogicPointsDuplication> GetLogicPointManagers()
        {
            return Enumerable.Empty<IUsesLogicPointsDuplication>();
        }
    }
}
