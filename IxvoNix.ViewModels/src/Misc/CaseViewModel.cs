/*
 * Lays out module view models into cassettes, each an ordered list of slots padded with one shared
 * filler instance. Subclasses override the OnCreated, OnChildAdded and OnChildRemoved hooks, which
 * do nothing here, and place modules with GetContainerOrCreate and FillContainerToAddress before
 * calling KeepContainersSameLengthAndTrimExceeds. That last step trims trailing filler and then
 * pads every cassette until their slot counts match, with a module whose ConfObj.IsDouble counting
 * as two slots.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.Resolver;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Modules.MWE;
using IxvoNix.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using static Common.Library.MathUtils;

namespace IxvoNix.ViewModels.Misc
{
    public class CaseViewModel : ViewModelBase
    {
        #region Members

        protected const int MINIMUM_CASETTE_LENGTH = 10;
        private const int ADDRESSES_PER_CASSETTE = 22;

        private ObservableCollection<CassetteContainer> cassettes;
        protected static ModuleBaseViewModel _fillerModel;

        #endregion Members

        #region Properties

        public ObservableCollection<CassetteContainer> Cassettes { get => cassettes; set => SetProperty(ref cassettes, value); }

        protected int _addressesPerCassette = ADDRESSES_PER_CASSETTE;

        #endregion Properties

        #region Constructors

        public CaseViewModel()
        {
            Cassettes = new ObservableCollection<CassetteContainer>();
        }

        static CaseViewModel()
        {
            // One filler instance serves every cassette and every case view, so filler slots are
            // found by reference comparison; its Tracks list holds eight null entries.
            _fillerModel = new MWEViewModel() { Tracks = new List<TrackViewModel>(new TrackViewModel[8]) };
        }

        #endregion Constructors

        #region Methods

        public virtual void OnChildAdded(ModuleBaseViewModel child)
        { }

        public virtual void OnCreated(MLGViewModel parent)
        { }

        public virtual void OnChildRemoved(ModuleBaseViewModel child)
        { }

        /// <summary>
        /// Appends cassettes, each pre-padded with MINIMUM_CASETTE_LENGTH fillers, until the index
        /// exists; asking for index 2 when there are no cassettes creates three.
        /// </summary>
        protected CassetteContainer GetContainerOrCreate(int targetCaseOrderNum)
        {
            while (targetCaseOrderNum >= Cassettes.Count)
            {
                var container = new CassetteContainer();

                FillContainerToAddress(container.Modules, MINIMUM_CASETTE_LENGTH);

                Cassettes.Add(container);
            }
            return Cassettes[targetCaseOrderNum];
        }

        protected void FillContainerToAddress(Collection<ModuleBaseViewModel> collection, int address)
        {
            while (collection.Count < address)
            {
                collection.Add(_fillerModel);
            }
        }

        protected virtual void KeepContainersSameLengthAndTrimExceeds()
        {
            // IndexOf finds the first filler in each cassette, or -1 if it has none; Max throws on
            // an empty sequence, so at least one cassette must exist before this runs.
            var maxFillerIndex = Cassettes.Max(c => c.Modules.IndexOf(_fillerModel));
            var maxIndex = MathUtils.LimitToRange(maxFillerIndex - 1, MINIMUM_CASETTE_LENGTH, _addressesPerCassette);

            foreach (var container in Cassettes)
            {
                var count = container.Modules.Count;
                // Only trailing fillers beyond maxIndex are dropped; a real module at the end
                // stops the trimming, so no module is removed here.
                while (count > maxIndex && container.Modules[count - 1] == _fillerModel)
                {
                    container.Modules.RemoveAt(count - 1);
                    count--;
                }
            }

            // Real length counts a double module twice, so a cassette with one double among 9
            // entries has a real length of 10.
            var maxRealCount = Cassettes.Max(c => c.Modules.Count + CountDoubleModules(c.Modules));

            foreach (var container in Cassettes)
            {
                var realCount = container.Modules.Count + CountDoubleModules(container.Modules);
                while (realCount < maxRealCount)
                {
                    container.Modules.Add(_fillerModel);
                    realCount = container.Modules.Count + CountDoubleModules(container.Modules);
                }
            }
        }

        protected int CountDoubleModules(IEnumerable<ModuleBaseViewModel> collection)
        {
            if (collection == null) throw new NullReferenceException();
            int result = 0;
            foreach (var item in collection)
            {
                // Entries whose ConfObj is null count as single slots.
                if (item.ConfObj != null)
                {
                    if (item.ConfObj.IsDouble) result++;
                }
            }
            return result;
        }
        #endregion Methods
    }
}
