using System;
using System.Globalization;

namespace IxvoNix.Core.DataIO.Recordings
{
    /// <summary>
    /// Analog channel. A sample's value is raw * Multiplier + Offset, in Unit; Primary, Secondary and
    /// Scaling ('P' or 'S') tell whether the values are on the primary or the secondary side.
    /// </summary>
    public class AnalogDataSet : DataSet
    {
        private const string COMTRADE_LINE_TERMINATION = "\r\n";
        private const int NUMBER_OF_FIELDS = 13;

        public string Unit { get; set; }
        public double Multiplier { get; set; }
        public double Offset { get; set; }
        public TimeSpan Skew { get; set; }
        public short Min { get; set; }
        public short Max { get; set; }
        public double Primary { get; set; }
        public double Secondary { get; set; }
        public char Scaling { get; set; }

        /// <summary>
        /// The COMTRADE 1999 analog channel line with its line end:
        /// An,ch_id,ph,ccbm,uu,a,b,skew,min,max,primary,secondary,PS. Skew is in microseconds.
        /// </summary>
        public override string ToString()
        {
            var ci = CultureInfo.InvariantCulture;
            return string.Join(",",
                       Index.ToString(ci),
                       Name,
                       Phase,
                       CicuitComponent,
                       Unit,
                       Multiplier.ToString(ci),
                       Offset.ToString(ci),
                       (Skew.Ticks / 10.0).ToString(ci),
                       Min.ToString(ci),
                       Max.ToString(ci),
                       Primary.ToString(ci),
                       Secondary.ToString(ci),
                       Scaling.ToString())
                   + COMTRADE_LINE_TERMINATION;
        }

        /// <summary>
        /// Reads a line written by <see cref="ToString"/>. The fields are taken from both ends, so a
        /// channel name holding commas is kept whole. Raw values are not part of the line.
        /// </summary>
        /// <exception cref="ArgumentException">The line has too few fields or a field is not a number.</exception>
        public static AnalogDataSet Parse(string line)
        {
            var fields = (line ?? string.Empty).Trim().Split(',');
            if (fields.Length < NUMBER_OF_FIELDS)
                throw new ArgumentException($"Invalid analog channel line: {line}");

            var ci = CultureInfo.InvariantCulture;
            int last = fields.Length - 1;
            try
            {
                return new AnalogDataSet()
                {
                    Index = int.Parse(fields[0].Trim(), ci),
                    Name = string.Join(",", fields, 1, fields.Length - NUMBER_OF_FIELDS + 1),
                    Phase = fields[last - 10],
                    CicuitComponent = fields[last - 9],
                    Unit = fields[last - 8],
                    Multiplier = double.Parse(fields[last - 7].Trim(), ci),
                    Offset = double.Parse(fields[last - 6].Trim(), ci),
                    Skew = TimeSpan.FromTicks((long)Math.Round(double.Parse(fields[last - 5].Trim(), ci) * 10)),
                    Min = short.Parse(fields[last - 4].Trim(), ci),
                    Max = short.Parse(fields[last - 3].Trim(), ci),
                    Primary = double.Parse(fields[last - 2].Trim(), ci),
                    Secondary = double.Parse(fields[last - 1].Trim(), ci),
                    Scaling = fields[last].Trim().Length > 0 ? fields[last].Trim()[0] : 'P',
                };
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                throw new ArgumentException($"Invalid analog channel line: {line}", e);
            }
        }
    }
}
