using log4net;

namespace Common.Library.Logging
{
    /// <summary>
    /// The program's "Application" log4net logger, for code that has no logger of its own. It
    /// writes wherever the program's log4net configuration sends that logger; before the program
    /// configures log4net it writes nothing.
    /// </summary>
    public sealed class Logger
    {
        private readonly ILog _log;

        private Logger(ILog log)
        {
            _log = log;
        }

        public static Logger Get { get; } = new Logger(LogManager.GetLogger(typeof(Logger).Assembly, "Application"));

        public void Error(string message)
        {
            _log.Error(message);
        }
    }
}
