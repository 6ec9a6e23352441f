/*
 * Communication functions with Polish labels, valued as separate bits 1, 2 and 4. Combinations can
 * be formed with bitwise OR, for example OtherDevice | ModbusConversion = 5.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.Enums
{
    public enum CommunicationFunction
    {
        [Description("Domyślna")]
        None = 0,
        [Description("Komunikacja z drugim urządzeniem typu ASD-2")]
        OtherDevice = 1,
        [Description("Wysyłanie dodatkowych danych po IEC 60870-5-103")]
        ExtraIEC = 1 << 1,
        [Description("Zbieranie dodatkowych danych poprzez MODBUS")]
        ModbusConversion = 1 << 2
    }
}
