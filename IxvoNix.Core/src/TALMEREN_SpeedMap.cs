using System.Collections.Generic;
using System.IO.Ports;

namespace IxvoNix.Core
{
    /// <summary>
    /// Map for standards of Baud Rate speeds
    /// </summary>
    public static class TALMEREN_SpeedMap
    {
        /// <summary>
        /// Keys are the speed symbols as text, upper-case with a hyphen; lookups are
        /// case-sensitive, so any other spelling is not found.
        /// </summary>
        public static Dictionary<string, int> map = new Dictionary<string, int>()
        {
            { "CC-F5", (int)Map.CCF5 },
            { "C8-9E", (int)Map.C89E },
            { "C6-73", (int)Map.C673 },
            { "C4-47", (int)Map.C447 },
            { "C3-31", (int)Map.C331 },
            { "C2-1C", (int)Map.C21C },
            { "C1-91", (int)Map.C191 },
            { "C1-06", (int)Map.C106 },
        };

        /// <summary>
        /// Each member's numeric value is the baud rate itself, so casting a member to int gives
        /// the rate, for example (int)Map.C673 is 19200.
        /// </summary>
        public enum Map
        {
            // Symbol = "CC-F5", Rate = 9600 baud
            CCF5 = 9600,

            // Symbol = "C8-9E", Rate = 14400 baud
            C89E = 14400,   

            // Symbol = "C6-73", Rate = 19200 baud
            C673 = 19200, 

            // Symbol = "C4-47", Rate = 28800 baud
            C447 = 28800,

            // Symbol = "C3-31", Rate = 38400 baud
            C331 = 38400,  

            // Symbol = "C2-1C", Rate = 57600 baud
            C21C = 57600, 

            // Symbol = "C1-91", Rate = 76800 baud
            C191 = 76800,

            // Symbol = "C1-06", Rate = 115200 baud
            C106 = 115200,   
        }
    }
}
