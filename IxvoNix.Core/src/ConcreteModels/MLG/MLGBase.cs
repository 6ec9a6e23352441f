using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.Core.ConnectionPorts.Standard;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.DataIO.Time;
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    /// <summary>
    /// Base class for <see cref="ZLG_Model"/> &amp; <see cref="Concrete_Model.MLG_Model"/> - common behaviors.
    /// </summary>
    /// <seealso cref="ConfigurationObject" />
    public class MLGBase : ConfigurationObject
    {
        /// <summary>
        /// Binding type.
        /// </summary>
        public enum BINDING_TYPE
        {
            BOTH = 0,
            DUPLICATIONS_ONLY = 1,
            LOGIC_POINTS_ONLY = 2,
        }

        private string serialNumber = "000000";

        private SafeObservableCollection<CommPort> commPorts;

        private SafeObservableCollection<LogicPointDefinition> logicPointDefinitions;

        private bool isSingleProcessor;

        private DateTime time;

        private string levelOnePassword = string.Empty;

        private string levelTwoPassword = string.Empty;

        private bool isTwoCase;

        private BINDING_TYPE deviceBindingType;

        /// <summary>
        /// There are three slots, one per entry. The array is JsonIgnore'd, so it is not restored
        /// on deserialization and keeps this default.
        /// </summary>
        private int[] numVirtualModules = new int[3];

        public string FilePath { get; set; }

        public string AutoSaveFilePath { get; set; }

        /// <summary>
        /// Gets or sets the communication ports.
        /// </summary>
        /// <value>
        /// The communication ports.
        /// </value>
        [Parameterizable]
        public SafeObservableCollection<CommPort> CommPorts
        {
            get
            {
                return commPorts;
            }

            set
            {
                SetProperty(ref commPorts, value, nameof(CommPorts));
            }
        }

        /// <summary>
        /// Gets or sets the logic point definitions.
        /// </summary>
        /// <value>
        /// The logic point definitions.
        /// </value>
        public SafeObservableCollection<LogicPointDefinition> LogicPointDefinitions
        {
            get
            {
                return logicPointDefinitions;
            }

            set
            {
                SetProperty(ref logicPointDefinitions, value, nameof(LogicPointDefinitions));
            }
        }

        public ILogicalTreeFetcherStrategy TreeFetcherStrategy;

        public ITimeStrategy TimeStrategy;

        public IInfoStrategy InfoStrategy;

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        [Parameter("000000", "FFFFFF")]
        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }

            set
            {
                SetProperty(ref serialNumber, value, nameof(SerialNumber));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is single processor.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is single processor; otherwise, <c>false</c>.
        /// </value>
        public bool IsSingleProcessor
        {
            get
            {
                return isSingleProcessor;
            }

            set
            {
                SetProperty(ref isSingleProcessor, value, nameof(IsSingleProcessor));
            }
        }

        /// <summary>
        /// Gets or sets the level one password.
        /// </summary>
        /// <value>
        /// The level one password.
        /// </value>
        [Parameter("0000", "ZZZZ")]
        public string LevelOnePassword
        {
            get
            {
                return levelOnePassword;
            }

            set
            {
                SetProperty(ref levelOnePassword, value, nameof(LevelOnePassword));
            }
        }

        /// <summary>
        /// Gets or sets the level two password.
        /// </summary>
        /// <value>
        /// The level two password.
        /// </value>
        [Parameter("0000", "ZZZZ")]
        public string LevelTwoPassword
        {
            get
            {
                return levelTwoPassword;
            }

            set
            {
                SetProperty(ref levelTwoPassword, value, nameof(LevelTwoPassword));
            }
        }

        /// <summary>
        /// Gets or sets the number of virtual modules.
        /// </summary>
        /// <value>
        /// The number of virtual modules.
        /// </value>
        [JsonIgnore]
        public int[] NumVirtualModules
        {
            get
            {
                return numVirtualModules;
            }

            set
            {
                SetProperty(ref numVirtualModules, value, nameof(NumVirtualModules));
            }
        }

        /// <summary>
        /// Gets or sets the time.
        /// </summary>
        /// <value>
        /// The time.
        /// </value>
        public DateTime Time
        {
            get
            {
                return time;
            }

            set
            {
                SetProperty(ref time, value, nameof(Time));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is two case.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is two case; otherwise, <c>false</c>.
        /// </value>
        public bool IsTwoCase
        {
            get
            {
                return isTwoCase;
            }

            set
            {
                SetProperty(ref isTwoCase, value, nameof(IsTwoCase));
            }
        }

        /// <summary>
        /// Gets or sets the type of the device binding.
        /// </summary>
        /// <value>
        /// The type of the device binding.
        /// </value>
        public BINDING_TYPE DeviceBindingType
        {
            get
            {
                return deviceBindingType;
            }

            set
            {
                SetProperty(ref deviceBindingType, value, nameof(DeviceBindingType));
            }
        }

        public MLGBase(string _header, int _ID, ConfigurationObject _parent)
            : base(_header, _ID, _parent)
        {
            // The collections and strategies are created here, and ZLGBase then replaces some of
            // them after this base constructor has run.
            CommPorts = new SafeObservableCollection<CommPort>();
            LogicPointDefinitions = new SafeObservableCollection<LogicPointDefinition>();
            TreeFetcherStrategy = new MultiprocessorLogicalTreeFetcherStrategy();
            TimeStrategy = new TALMERENTimeSyncStrategy();
            InfoStrategy = new TalmerenMlgInfoStrategy();
            ServiceStrategy = new StandardServiceStrategy();
            TypeIdent = "MLG";
        }

        [JsonConstructor]
        protected MLGBase() { }

        public override void Translate(List<byte[]> rawData)
        {
            base.Translate(rawData);
        }

        public override void RestoreOrder()
        {
            // Children are reordered only for a single-processor device; multi-processor devices
            // keep their loaded order and only recurse below.
            if (IsSingleProcessor)
            {
                // MWE considered above SOLVATIX --> SOLVATIX above MAI
                Children.Sort((x) => x is MWE_Model ? 0 : (x is SOLVATIX_Model ? 1 : (x is MAI_Model ? 2 : 3)));
            }

            foreach (ConfigurationObject child in Children)
            {
                child.RestoreOrder();
            }
        }
    }
}
