/*
 * CZAZNT configuration groups with Polish labels: nineteen members numbered implicitly from BASIC
 * 0 to EVENTS 18.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum CONFIGURATION_GROUP
    {
        [Description("Konfiguracja parametrów")]
        BASIC,        
        [Description("Konfiguracja pola")]
        FIELD,
        [Description("Funkcje - potwierdzenia")]
        CONFIRMATIONS,
        /// <summary>
        /// CONTROL here is 3 and is unrelated to ACCESS_LEVEL.CONTROL, which is 1.
        /// </summary>
        [Description("Funkcje - sterowanie")]
        CONTROL,
        [Description("Zabezpieczenia")]
        SAFETY_MODULES,
        [Description("Automatyka")]
        AUTOMATION,
        [Description("Komunikacja")]
        COMMUNICATION,
        [Description("Wbudowane tory wejściowe")]
        INTERNAL_INPUTS,
        [Description("Wbudowane tory wyjściowe")]
        INTERNAL_OUTPUTS,
        [Description("Rejestratory")]
        RECORDERS,
        /// <summary>
        /// USERS is 10 and TIMERS is 11; each value depends on how many lines come above it.
        /// </summary>
        [Description("Użytkownicy")]
        USERS,
        [Description("Timery")]
        TIMERS,
        /// <summary>
        /// ALARMS is 12 here, while BUFFERS_TYPE.ALARMS is 3: same name, separate numbering.
        /// </summary>
        [Description("Alarmy")]
        ALARMS,
        [Description("Komparatory")]
        COMPARATORS,
        [Description("Generatory")]
        GENERATORS,
        [Description("Lokalizacja")]
        LOCALIZATION,
        [Description("Konfiguracja sprzętowa")]
        HARDWARE,
        [Description("Diody LED")]
        LEDS,
        [Description("Zdarzenia")]
        EVENTS
    } 
}
