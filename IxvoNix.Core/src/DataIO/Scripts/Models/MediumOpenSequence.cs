/*
 * Reads the script's OPEN header into a ConnectionInfo. The ethernet form "OPEN: address, port" is
 * tried first, then the serial form "OPEN: port name, baud, parity, data bits, stop bits". Every
 * failure, whether no pattern matched or a number failed to convert, surfaces as a single
 * ScriptException.
 */
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Structs;
using IxvoNix.Core.DataIO.Scripts.Exceptions;
using System.Text.RegularExpressions;

namespace IxvoNix.Core.DataIO.Scripts.Models
{
    /// <summary>
    /// Class that represents the first line in script 'OPEN' used to open connection type(Serial, Ethernet, Zigbee) and
    /// protocol that will use that mediu. Class is not based on <see cref="IRunnableSequence"/> interface because it cannot run.
    /// </summary>
    public class MediumOpenSequence
    {
        /// <summary>
        /// Loose check applied to a script's first line before the strict patterns are tried.
        /// </summary>
        private const string OPEN_MEDIUM_PATTERN = @".*OPEN:.*";
        /// <summary>
        /// Address accepts only digits and dots, and may be empty. Port may also be empty, in which
        /// case int.Parse throws and Parse reports a ScriptException.
        /// </summary>
        private static readonly string OPEN_MEDIUM_ETHERNET_PATTERN = @"\s*?OPEN:\s?(?<Address>(\d|\.)*)\s*?,\s*(?<Port>\d*)";
        /// <summary>
        /// Parity, data bits and stop bits are one digit each. Baud rate has at most nine digits,
        /// so it always fits in an int.
        /// </summary>
        private static readonly string OPEN_MEDIUM_SERIAL_PATTERN = @"\s*?OPEN:\s?(?<PortName>(\d|\w)*)\s*?,\s*?(?<BaudRate>\d{1,9})\s*?,\s*?(?<Parity>\d)\s*?,\s*?(?<DataBits>\d)\s*?,\s*?(?<StopBits>\d)";

        public ConnectionInfo MediumInfo { get; }

        private MediumOpenSequence(ConnectionInfo info)
        {
            MediumInfo = info;
        }

        public static MediumOpenSequence Parse(string line)
        {
            try
            {
                // Order matters: a serial line whose port name is all digits, such as "OPEN: 3,
                // 9600, 0, 8, 1", already matches here and is read as ethernet address "3" on port
                // 9600.
                var pattern = Regex.Match(line, OPEN_MEDIUM_ETHERNET_PATTERN);
                if (pattern.Success)
                {
                    return new MediumOpenSequence(CreateEthernetConnectionInfo(pattern));
                }

                pattern = Regex.Match(line, OPEN_MEDIUM_SERIAL_PATTERN);
                if (pattern.Success)
                {
                    return new MediumOpenSequence(CreateSerialConnectionInfo(pattern));
                }
                // Sends the no-match case into the same catch, so callers see only one exception
                // type.
                throw new System.Exception();
            }
            catch (System.Exception)
            {
                throw new ScriptException($"Parse error in MediumOpenSequence, could not parse line {line}");
            }
        }

        public static bool TryParse(string line, out MediumOpenSequence sequence)
        {
            try
            {
                sequence = MediumOpenSequence.Parse(line);
                return true;
            }
            catch
            {
                sequence = null;
                return false;
            }
        }

        public static bool CanParse(string line)
        {
            return Regex.IsMatch(line, OPEN_MEDIUM_PATTERN);
        }

        private static SerialConnectionInfo CreateSerialConnectionInfo(Match serialConnectionInfoRegexMatch)
        {
            // The parity and stop-bit digits are cast directly to their enums, so a digit outside
            // the defined members is still accepted.
            return new SerialConnectionInfo()
            {
                Medium = MEDIUM_TYPE.SERIALPORT,
                PortName = serialConnectionInfoRegexMatch.Groups["PortName"].Value,
                BaudRate = int.Parse(serialConnectionInfoRegexMatch.Groups["BaudRate"].Value),
                Parity = (PARITY)int.Parse(serialConnectionInfoRegexMatch.Groups["Parity"].Value),
                DataBits = int.Parse(serialConnectionInfoRegexMatch.Groups["DataBits"].Value),
                StopBits = (STOP_BITS)int.Parse(serialConnectionInfoRegexMatch.Groups["StopBits"].Value)
            };
        }

        private static EthernetConnectionInfo CreateEthernetConnectionInfo(Match ethernetConnectionInfoRegexMatch)
        {
            return new EthernetConnectionInfo()
            {
                Medium = MEDIUM_TYPE.ETHERNET,
                Address = ethernetConnectionInfoRegexMatch.Groups["Address"].Value,
                Port = int.Parse(ethernetConnectionInfoRegexMatch.Groups["Port"].Value)
            };
        }
    }
}
