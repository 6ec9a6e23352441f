

/*
 * Holds shared text constants and one length constant for safety module configuration handlers;
 * the class is abstract and declares only protected constants, so it is used through derived
 * handlers.
 */
namespace IxvoNix.Core.DataIO.FileHandlers.SafetyModules
{
    /// <summary>
    /// Handles safety module S20B specific configuration. In future should contains all safety module configurations.
    /// </summary>
    public abstract class SafetyModuleConfigurationHandlerBase
    {
        protected const string VersionText = "Wersja";
        protected const string ModuleIdentifierText = "Identyfikator modułu";
        protected const string FunctionIdentifierText = "Identyfikator funkcji";
        protected const string FunctionNumberText = "Numer funkcji";
        /// <summary>
        /// Each Format text takes one argument through its {0} placeholder:
        /// string.Format(FlagTextFormat, 3) yields "Flaga 3", and TrackTextFormat and
        /// ParameterTextFormat work the same way.
        /// </summary>
        protected const string FlagTextFormat = "Flaga {0}";
        protected const string CriteriumEstimateText = "Kryterium pomiarowe/Wybór estymaty";
        protected const string PhasesText = "Liczba pobudzonych faz";
        protected const string CharacteristicsOneText = "Wybór charakterystyki 1";
        protected const string CharacteristicsTwoText = "Wybór charakterystyki 2";
        protected const string TrackTextFormat = "Tor {0}";
        protected const string ParameterTextFormat = "Nastawa {0}";
        protected const int SafetyModuleBasisLength = 96;
    }
}
