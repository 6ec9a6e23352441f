using System;
using System.Globalization;

namespace IxvoNix.Core.DataIO.Recordings
{
    /// <summary>
    /// Digital (status) channel; a raw sample above zero is the high state. NormalState is the state
    /// the channel has when nothing is active.
    /// </summary>
    public class DigitalDataSet : DataSet
    {
        private const string COMTRADE_LINE_TERMINATION = "\r\n";
        private const int NUMBER_OF_FIELDS = 5;

        public bool NormalState { get; set; }

        /// <summary>
        /// The COMTRADE 1999 digital channel line with its line end: Dn,ch_id,ph,ccbm,y.
        /// </summary>
        public override string ToString()
        {
            return string.Join(",",
                       Index.ToString(CultureInfo.InvariantCulture),
                       Name,
                       Phase,
                       CicuitComponent,
                       NormalState ? "1" : "0")
                   + COMTRADE_LINE_TERMINATION;
        }

        /// <summary>
        /// Reads a line written by <see cref="ToString"/>; a channel name holding commas is kept whole.
        /// </summary>
        /// <exception cref="ArgumentException">The line has too few fields or a field is not a number.</exception>
        public static DigitalDataSet Parse(string line)
        {
            var fields = (line ?? string.Empty).Trim().Split(',');
            if (fields.Length < NUMBER_OF_FIELDS)
                throw new ArgumentException($"Invalid digital channel line: {line}");

            int last = fields.Length - 1;
            try
            {
                return new DigitalDataSet()
                {
                    Index = int.Parse(fields[0].Trim(), CultureInfo.InvariantCulture),
                    Name = string.Join(",", fields, 1, fields.Length - NUMBER_OF_FIELDS + 1),
                    Phase = fields[last - 2],
                    CicuitComponent = fields[last - 1],
                    NormalState = int.Parse(fields[last].Trim(), CultureInfo.InvariantCulture) != 0,
                };
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                throw new ArgumentException($"Invalid digital channel line: {line}", e);
            }
        }
    }
}
