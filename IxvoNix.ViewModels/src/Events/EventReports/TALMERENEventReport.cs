/*
 * Event report carrying three raw bytes, serialized to CSV and printed as a log-style line.
 */
using System;
using IxvoNix.Core.DataIO.FileHandlers.CSV;

namespace IxvoNix.ViewModels.Events.EventReports
{
    [CSVSerializable("")]
    public class TALMERENEventReport : EventReport
    {
        /// <summary>
        /// OrderNum sets the column order ModuleIdent, Fun, Inf, which differs from the
        /// constructors' parameter order.
        /// </summary>
        [CSVSerializable("", OrderNum = 5)]
        public byte ModuleIdent { get; }

        [CSVSerializable("", OrderNum = 6)]
        public byte Fun { get; }

        [CSVSerializable("", OrderNum = 7)]
        public byte Inf { get; }

        /// <summary>
        /// Leaves all three bytes at zero.
        /// </summary>
        public TALMERENEventReport()
        {
        }

        /// <summary>
        /// Stamps the report with the current local time.
        /// </summary>
        public TALMERENEventReport(byte fun, byte inf, byte moduleIdent) : this(fun, inf, moduleIdent, DateTime.Now)
        {
        }

        public TALMERENEventReport(byte fun, byte inf, byte moduleIdent, DateTime occuredTime) : base(occuredTime)
        {
            Fun = fun;
            Inf = inf;
            ModuleIdent = moduleIdent;
        }

        public override string ToString()
        {
            // Omits ModuleIdent; the milliseconds follow a comma.
            return $"!Event! Code: {Code}, Fun: {Fun}, Inf: {Inf}, Time: {OccuredTime.ToString("yyyy-MM-dd HH:mm:ss,fff")}";
        }
    }
}
