/*
 * Builds the fixed timer and flag settings shown for configuration. There are 16 main timers, 5
 * additional timers and 6 named flags, created once in the constructor and exposed as get-only
 * arrays whose elements stay editable. Each timer carries its own Index, and the two arrays
 * together use each index from 0 to 20 exactly once. Array position therefore does not identify a
 * timer, its Index does. Every timer starts with Enabled false and Value 0, and every flag starts
 * false.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules
{
    public class TimeConfigurations : ObservableModel
    {
        public TimerSetting[] MainDedicatedTimers { get; }

        public TimerSetting[] AdditionalDedicatedTimers { get; }

        public NamedBinding<bool>[] Flags { get; }

        public TimeConfigurations()
        {
            // Most entries allow 100–60000 ms, and breaker-related ones stop at 20000. Index 13
            // allows values down to 1, and index 20 is counted in seconds from 1 to 3600. All
            // maxima fit the ushort Value, which tops out at 65535.
            MainDedicatedTimers = new TimerSetting[]
            {
                // dow. wył. podstawowego
                new TimerSetting("Opóźnienie sygnalizacji niezgodności styków odłącznika 1", 0) { Minimum = 100, Maximum = 60000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji niezgodności styków odłącznika 2", 1) { Minimum = 100, Maximum = 60000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji niezgodności styków odłącznika 3", 2) { Minimum = 100, Maximum = 60000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji niezgodności styków odłącznika 4", 3) { Minimum = 100, Maximum = 60000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji niezgodności styków odłącznika 5", 4) { Minimum = 100, Maximum = 60000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji niezgodności styków odłącznika 6", 5) { Minimum = 100, Maximum = 60000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji niezgodności styków uziemnika 1", 6) { Minimum = 100, Maximum = 60000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji niezgodności styków uziemnika 2", 7) { Minimum = 100, Maximum = 60000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji niezgodności styków odłączniko-uziemnika 1", 8) { Minimum = 100, Maximum = 60000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji niezgodności styków odłączniko-uziemnika 2", 9) { Minimum = 100, Maximum = 60000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji niezgodności styków wyłącznika 1", 10) { Minimum = 100, Maximum = 20000, Format = "0 ms"},

                //kon. wył. podstawowego
                new TimerSetting("Opóźnienie sygnalizacji zazbrojenia wyłącznika", 13) { Minimum = 1, Maximum = 20000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji COZ", 14) { Minimum = 100, Maximum = 20000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji COW1", 15) { Minimum = 100, Maximum = 20000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji COW2", 16) { Minimum = 100, Maximum = 20000, Format = "0 ms"},
                new TimerSetting("Czas sygnalizacji zaniku napięcia - migająca na zielono dioda PWR", 20) { Minimum = 1, Maximum = 3600, Format = "0 s"},
             };

            // The indices here (11, 12, 17, 18, 19) fill the gaps left by the main array.
            AdditionalDedicatedTimers = new TimerSetting[]
            {
                new TimerSetting("Opóźnienie sygnalizacji niezgodności styków wyłącznika 2", 11) { Minimum = 100, Maximum = 20000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji niezgodności styków wyłącznika 3", 12) { Minimum = 100, Maximum = 20000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji COZ wyłącznika dodatkowego", 17) { Minimum = 100, Maximum = 20000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji COW1 wyłącznika dodatkowego", 18) { Minimum = 100, Maximum = 20000, Format = "0 ms"},
                new TimerSetting("Opóźnienie sygnalizacji COW2 wyłącznika dodatkowego", 19) { Minimum = 100, Maximum = 20000, Format = "0 ms"},
            };

            // The six flags are looked up by name rather than position and all start false.
            Flags = new NamedBinding<bool>[]
            {
                new NamedBinding<bool>("ActCoz", false),
                new NamedBinding<bool>("ActCow1", false),
                new NamedBinding<bool>("ActCow2", false),
                new NamedBinding<bool>("ActDodCoz", false),
                new NamedBinding<bool>("ActDodCow1", false),
                new NamedBinding<bool>("ActDodCow2", false)
            };
        }
    }
}
