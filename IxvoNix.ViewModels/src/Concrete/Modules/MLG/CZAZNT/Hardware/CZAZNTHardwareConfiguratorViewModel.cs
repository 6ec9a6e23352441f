/*
 * Maps the device's connector configuration into 18 module slots for the view, and sends user
 * edits back through the parent view model. The constructor reads HardwareConfiguration from the
 * field parameters and builds the slots. Later HardwareConfiguration change notifications rewrite
 * those same slot objects in place, but only when some identificators differ. InsertModule checks
 * every hardware rule before placing a module. It mirrors modules taking more than one place into
 * a partner slot nine away, then passes all slot values to the parent. RemoveModule clears slots
 * and passes them on the same way.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;
using IxvoNix.ViewModels.Base;
using System;
using System.Collections;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Hardware
{
    public class CZAZNTHardwareConfiguratorViewModel : ViewModelBase
    {
        /// <summary>
        /// Slots 0-8 and 9-17 form two rows of nine. Index i and i+9 are partner positions for
        /// modules spanning two places.
        /// </summary>
        private const int MODULES_COLLECTION_LENGTH = 18;

        /// <summary>
        /// InsertModule requires every rule to accept the module and position; a single refusal
        /// aborts the insert.
        /// </summary>
        public IHardwareRule[] _rules;

        private readonly CZAZNTViewModel _parent;
        private readonly CZAZNT_MLG _parentConfObj;

        /// <summary>
        /// Last connector configuration seen. It is compared with the current one so unchanged
        /// identificators cause no rewrite.
        /// </summary>
        private HardwareConnectorConfiguration[] _connectorsConfig;

        /// <summary>
        /// The helper objects are created once and afterwards only have Prop rewritten, so bindings
        /// to individual slots stay attached across updates.
        /// </summary>
        public PrimitiveTypeBindingHelper<ModuleInfo>[] ConfiguredModules { get; private set; }

        public ModuleInfo[] AvailableModules { get; }

        public CZAZ_EXECUTION Execution => _parentConfObj.FieldParameters.Execution;

        public ModuleInfo PowerSupply { get; }

        public ModuleInfo LogicModule { get; }

        public CZAZNTHardwareConfiguratorViewModel(CZAZNTViewModel viewModel)
        {
            this._parent = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            this._parentConfObj = this._parent.ConfObj as CZAZNT_MLG ?? throw new ArgumentException("Invalid confObj type or confObj null.");
            this._parentConfObj.FieldParameters.PropertyChanged += CZAZNT_FieldParameterChanged;

            this._rules = new IHardwareRule[] { new DoubleModulePositionRule() };

            this.PowerSupply = new ModuleInfo(0x1, "MPW", "MPW", "Moduł zasilający", true, "");
            this.LogicModule = new ModuleInfo(0x2, "MLG", "MLG", "Moduł CPU i komunikacji", true, "");
            this.AvailableModules = new[]
            {
                new ModuleInfo(0xd, "MAC-I5U5", "MAC", "Moduł analogowy z przetwornikiem", true, ""),
                new ModuleInfo(0x3, "MWE", "MWE", "Moduł wejść", false, ""),
                new ModuleInfo(0x4, "SOLVATIX", "SOLVATIX", "Moduł wyjść", false, ""),
                new ModuleInfo(0x6, "MWE-VAMP", "MWE", "Moduł wejść typu VAMP", false, ""),
                new ModuleInfo(0x7, "MAC-20MA", "MAC", "Moduł wejść analogowych 0-20mA/4-20mA/0-25/0-10V", false, ""),
                new ModuleInfo(0x8, "MAC-RTD", "MAC", "Moduł wejść pomiaru temperatury PT100/PT1000", true, ""),
                new ModuleInfo(0x9, "MKM-RS485", "MKM", "Moduł komunikacyjny RS-485", true, ""),
                new ModuleInfo(0x10, "SOLVATIX-FS", "SOLVATIX", "Moduł wyjść przekaźnikowych szybkich, mocnych", true, ""),
                new ModuleInfo(0x11, "MKM-61850", "MKM", "Moduł komunikacyjny IEC-61850", true, ""),
            };

            this._connectorsConfig = this._parentConfObj.FieldParameters.HardwareConfiguration;
            this.ConfiguredModules = CreateModulesObjectsFromIdentificators(this._connectorsConfig);
        }

        private void CZAZNT_FieldParameterChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HardwareConfiguration")
            {
                UpdateConfiguredModulesCollection();
            }
        }

        private void UpdateConfiguredModulesCollection()
        {
            var currentConfiguration = this._parentConfObj.FieldParameters.HardwareConfiguration;

            // Only rewrites when a connector's identificators differ, so an identical
            // configuration leaves slot values untouched.
            if (HasHardwareConfigurationChanged(this._connectorsConfig, currentConfiguration))
            {
                this._connectorsConfig = currentConfiguration;
                RewriteExistingConfiguredModulesCollection(this.ConfiguredModules, this._connectorsConfig);
            }
        }

        private bool HasHardwareConfigurationChanged(HardwareConnectorConfiguration[] previous, HardwareConnectorConfiguration[] current)
        {
            // Loops over the previous array's length and compares identificator arrays element by
            // element, not by reference. Returns true at the first connector that differs.
            for (int i = 0; i < previous.Length; i++)
            {
                if (!StructuralComparisons.StructuralEqualityComparer.Equals(previous[i].Identificators, current[i].Identificators))
                {
                    return true;
                }
            }

            return false;
        }

        private PrimitiveTypeBindingHelper<ModuleInfo>[] CreateModulesObjectsFromIdentificators(HardwareConnectorConfiguration[] configurationSource)
        {
            // Each slot gets its own helper starting at ModuleInfo.Empty; the rewrite below then
            // fills them.
            var output = Enumerable.Range(0, MODULES_COLLECTION_LENGTH).Select(_ => new PrimitiveTypeBindingHelper<ModuleInfo>(ModuleInfo.Empty)).ToArray();

            RewriteExistingConfiguredModulesCollection(output, configurationSource);

            return output;
        }

        /// <summary>
        /// All slots are cleared first; only non-zero identificators are then written, so slots
        /// with a zero id stay empty.
        /// </summary>
        private void RewriteExistingConfiguredModulesCollection(PrimitiveTypeBindingHelper<ModuleInfo>[] targetCollection, HardwareConnectorConfiguration[] configurationSource)
        {
            int currentId = 0;

            foreach (var slot in targetCollection)
            {
                // Clearing first means a slot whose identificator is now zero ends up empty
                // instead of keeping its old module.
                slot.Prop = ModuleInfo.Empty;
            }

            //rear end
            for (int i = 0; i < 3 && i < configurationSource[0].Identificators.Length; i++)
            {
                // Connector 0 holds up to three rear ids. Each non-zero id fills slot i and its
                // partner i+9 with the same instance. For example, id 0xd at index 0 puts the
                // MAC-I5U5 entry in both slot 0 and slot 9.
                currentId = configurationSource[0].Identificators[i];

                if (currentId != 0)
                {
                    // Identificators not found in AvailableModules fall back to ModuleInfo.Empty,
                    // so the slot still reads as empty.
                    var moduleInfo = this.AvailableModules.FirstOrDefault(x => x.Identificator == currentId)?.Clone() ?? ModuleInfo.Empty;

                    targetCollection[i].Prop = moduleInfo;
                    targetCollection[i + 9].Prop = moduleInfo;
                }
            }

            //current transformer module end
            for (int i = 0; i < 8 && i < configurationSource[1].Identificators.Length; i++)
            {
                currentId = configurationSource[1].Identificators[i];

                // Connector 1 maps index i to slot i+1 (slots 1-8). The reference check against
                // ModuleInfo.Empty skips slots already filled from connector 0. For example, a
                // rear module at index 1 occupies slot 2, so connector 1's index 1 is ignored.
                if (currentId != 0 && (object)targetCollection[i + 1].Prop == (object)ModuleInfo.Empty)
                {
                    //ponieważ tu mamy duble, to nie chce nam się przepisywać starych, po prostu je pomijam, gdy już istnieją

                    targetCollection[i + 1].Prop = this.AvailableModules.FirstOrDefault(x => x.Identificator == currentId)?.Clone() ?? ModuleInfo.Empty;
                }
            }

            //voltage transformer module end
            for (int i = 0; i < 8 && i < configurationSource[2].Identificators.Length; i++)
            {
                currentId = configurationSource[2].Identificators[i];

                // Connector 2 maps index i to slot i+10 (slots 10-17). It uses the same skip for
                // slots already filled from connector 0, e.g. slots 10 and 11.
                if (currentId != 0 && (object)targetCollection[i + 10].Prop == (object)ModuleInfo.Empty)
                {
                    //ponieważ tu mamy duble, to nie chce nam się przepisywać starych, po prostu je pomijam, gdy już istnieją

                    targetCollection[i + 10].Prop = this.AvailableModules.FirstOrDefault(x => x.Identificator == currentId)?.Clone() ?? ModuleInfo.Empty;
                }
            }
        }

        public bool InsertModule(int placeIndex, ModuleInfo moduleInfo)
        {
            // A rejected placement changes no slot and does not notify the parent.
            if (this._rules.Any(rule => !rule.Evaluate(moduleInfo, placeIndex)))
            {
                return false;
            }

            this.ConfiguredModules[placeIndex].Prop = moduleInfo;
            if (moduleInfo.Places > 1)
            {
                // The partner slot is nine away: place 2 mirrors to 11, and place 10 mirrors to 1.
                // DoubleModulePositionRule limits multi-place modules to 0-2 and 9-11, which keeps
                // the partner within that range.
                var duplicatedPos = placeIndex - 9 >= 0 ? placeIndex - 9 : placeIndex + 9;
                this.ConfiguredModules[duplicatedPos].Prop = moduleInfo;
            }

            // After each change the parent receives all 18 slot values in slot order.
            this._parent.UpdateHardwareConfiguration(this.ConfiguredModules.Select(x => x.Prop).ToArray());

            return true;
        }

        public void RemoveModule(int placeIndex)
        {
            // The occupying module is checked before clearing because a multi-place module's
            // partner slot must be emptied too.
            if (this.ConfiguredModules[placeIndex].Prop.Places > 1)
            {
                var duplicatedPos = placeIndex - 9 >= 0 ? placeIndex - 9 : placeIndex + 9;
                this.ConfiguredModules[duplicatedPos].Prop = ModuleInfo.Empty;
            }

            this.ConfiguredModules[placeIndex].Prop = ModuleInfo.Empty;

            this._parent.UpdateHardwareConfiguration(this.ConfiguredModules.Select(x => x.Prop).ToArray());
        }
    }
}
