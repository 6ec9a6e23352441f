/*
 * Holds the status flags and trigger counter for one safety module, tied to the
 * SafetyModuleShortInfo it was created from. The buffers display builds one status for each safety
 * info after the first. It keeps these objects while the identifier sequence stays the same, so
 * values set on them persist across unrelated configuration changes. Each setter goes through
 * SetProperty of ObservableModel rather than assigning the field directly.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.HelperModels;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Buffers
{
    public class SafetyModuleStatus : ObservableModel
    {
        /// <summary>
        /// Fixed at construction; its Identificator is what IsNewSafetyListDifferent compares to
        /// decide whether the status list is rebuilt.
        /// </summary>
        public SafetyModuleShortInfo Target { get; }

        public bool Excitement
        {
            get => excitement;
            set => SetProperty(ref excitement, value);
        }
        public bool Action
        {
            get => action;
            set => SetProperty(ref action, value);
        }
        public bool Signalization
        {
            get => signalization;
            set => SetProperty(ref signalization, value);
        }
        public bool CutOff
        {
            get => cutOff;
            set => SetProperty(ref cutOff, value);
        }
        public bool SignalizationWWZ
        {
            get => signalizationWWz;
            set => SetProperty(ref signalizationWWz, value);
        }
        public bool Blockade
        {
            get => blockade;
            set => SetProperty(ref blockade, value);
        }
        public bool BlockadePlc
        {
            get => blockadePlc;
            set => SetProperty(ref blockadePlc, value);
        }
        public bool ExcitementFirstPhase
        {
            get => excitementFirstPhase;
            set => SetProperty(ref excitementFirstPhase, value);
        }
        public bool ExcitementSecondPhase
        {
            get => excitementSecondPhase;
            set => SetProperty(ref excitementSecondPhase, value);
        }
        public bool ExcitementThirdPhase
        {
            get => excitementThirdPhase;
            set => SetProperty(ref excitementThirdPhase, value);
        }
        /// <summary>
        /// As a ushort, the counter holds values from 0 to 65535.
        /// </summary>
        public ushort TriggerCounter
        {
            get => triggerCounter;
            set => SetProperty(ref triggerCounter, value);
        }

        private bool excitement;
        private bool action;
        private bool signalization;
        private bool cutOff;
        private bool signalizationWWz;
        private bool blockade;
        private bool blockadePlc;
        private bool excitementFirstPhase;
        private bool excitementSecondPhase;
        private bool excitementThirdPhase;
        private ushort triggerCounter;

        /// <summary>
        /// Only Target is set here, so every flag starts false and TriggerCounter starts at 0.
        /// </summary>
        public SafetyModuleStatus(SafetyModuleShortInfo info)
        {
            this.Target = info;
        }
    }
}
