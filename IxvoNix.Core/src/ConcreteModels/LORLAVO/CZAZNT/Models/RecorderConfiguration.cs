/*
 * Holds a recorder's variant, a dynamic flag, a fore-run value, a step value and three trigger
 * containers. Every property except Header carries the Copy attribute, which marks the values
 * taking part in ICopyable copying. The constructor sets only the header and the triggers.
 */
using Common.Library.Attributes;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;
using IxvoNix.Core.Interfaces;
using System;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    public class RecorderConfiguration : ObservableModel, ICopyable
    {
        private string header;
        private RECORDER_TYPE variant;
        private bool isDynamic;
        private TriggersContainer[] triggers;
        private ushort foreRun;
        private ushort step;
        public string Header
        {
            get => header;
            set => SetProperty(ref header, value);
        }

        [Copy]
        public RECORDER_TYPE Variant
        {
            get => variant;
            set => SetProperty(ref variant, value);
        }

        [Copy]
        public bool IsDynamic
        {
            get => isDynamic;
            set => SetProperty(ref isDynamic, value);
        }

        [Copy]
        public TriggersContainer[] Triggers
        {
            get => triggers;
            set => SetProperty(ref triggers, value);
        }

        [Copy]
        public ushort ForeRun
        {
            get => foreRun;
            set => SetProperty(ref foreRun, value);
        }

        [Copy]
        public ushort Step
        {
            get => step;
            set => SetProperty(ref step, value);
        }

        /// <summary>
        /// Left out of JSON, and always typeof(RecorderConfiguration) whatever the instance's own
        /// runtime type.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Type Type => typeof(RecorderConfiguration);

        /// <summary>
        /// Also left out of JSON. It names CZAZNT_MLG as the owning type.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Type ParentType => typeof(CZAZNT_MLG);

        /// <summary>
        /// Variant keeps its default enum value, IsDynamic stays false, and ForeRun and Step stay
        /// 0.
        /// </summary>
        public RecorderConfiguration(string header, AutomationStatus[] automationStatuses, TriggerMask[] userDefinedSignals)
        {
            this.Header = header;

            // The containers come in a fixed order: index 0 for safety, index 1 built from
            // automationStatuses and index 2 built from userDefinedSignals. Code that reads
            // Triggers by position depends on this order.
            Triggers = new TriggersContainer[]
            {
                new SafetyTriggersContainer("Zabezpieczenia"),
                new StandardTriggersContainer("Automatyka", automationStatuses),
                new SignalsTriggerContainer("Sterownik programowalny", userDefinedSignals)
            };
        }
    }
}
