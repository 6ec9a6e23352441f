/*
 * Central entry point for status messages and logging. The static methods raise NewStatus for
 * status text and write to the application and communication log4net loggers. The single Instance
 * also implements IProgressReporter by forwarding to those statics. The static constructor creates
 * Instance and calls LogFactory.Configure, so the first use of Reporter also archives old log
 * files and sets up log4net.
 */
using System;
using System.Runtime.CompilerServices;
using log4net;
using log4net.Config;
using Common.Library;
using IxvoNix.Core.Data;
using IxvoNix.Core.StatusReporter.Interfaces;

namespace IxvoNix.Core
{
    public class Reporter : IProgressReporter
    {
        
        public static Reporter Instance { get; }
        public delegate void StatusEventHandler(object sender, APPLICATION_STATUS st, string text);
        /// <summary>
        /// Initialised with an empty delegate, so raising the event with no subscribers does not
        /// throw. Static callers pass null as the sender.
        /// </summary>
        public event StatusEventHandler NewStatus = delegate { };
        private event StatusEventHandler NewCommunicationEntry = delegate { };
        /// <summary>
        /// Communication subscribers can be added and removed only through these two methods,
        /// because the event is private.
        /// </summary>
        public void Register(StatusEventHandler output) => this.NewCommunicationEntry += output;
        public void Unregister(StatusEventHandler output) => this.NewCommunicationEntry -= output;

        private static readonly ILog ApplicationLogger;
        private static readonly ILog CommunicationLogger;
        static Reporter()
        {
            Instance = new Reporter();
            var loggers = LogFactory.Configure();
            // Both loggers stay null when the log4net configuration file is missing.
            ApplicationLogger = loggers?[0];
            CommunicationLogger = loggers?[1];
        }
        public static void Status(APPLICATION_STATUS st = APPLICATION_STATUS.NORMAL, string text = "")
        {
            Instance.NewStatus(null, st, text);
        }
        public static void StatusError(string text)
        {
            Status(APPLICATION_STATUS.ERROR, text);
        }
        public static void LogError(string text, Exception ex = null)
        {
            Log(null, LOG_ENTRY_TYPE.ERROR, text, ex);
        }
        public static void LogErrorIf(bool condition, string text, Exception ex = null)
        {
            if (condition)
                LogError(text, ex);
        }
        public static void Log(LOG_ENTRY_TYPE st, string text, Exception ex = null)
        {
            Log(null, st, text, ex);
        }
        public static void Log(object sender, LOG_ENTRY_TYPE st, string text, Exception ex = null)
        {
            // With no application logger every entry type is dropped, including DATA entries that
            // would otherwise reach LogCommunication.
            if (ApplicationLogger == null)
                return;
          
            switch (st)
            {
                case LOG_ENTRY_TYPE.INFO:
                    // A null sender formats as an empty string, which gives lines such as ":
                    // text".
                    ApplicationLogger.Info(string.Format("{0}: {1}", sender, text));
                    break;
                case LOG_ENTRY_TYPE.ERROR:
                    ApplicationLogger.Error(string.Format("{0}: {1}", sender, text), ex);
                    break;
                case LOG_ENTRY_TYPE.DATA:
                    LogCommunication(text);
                    break;
                default:
                    break;
            }
        }
        public static void LogCommunication(string message)
        {
            // Subscribers are notified before the write, and they still get the message when the
            // communication logger is null.
            Instance.NewCommunicationEntry(null, APPLICATION_STATUS.BUSY, message);
            CommunicationLogger?.Info(message);
        }
        public void ReportLog(LOG_ENTRY_TYPE type, string message)
        {
            Reporter.Log(type, message);
        }
        public void ReportProgress(APPLICATION_STATUS st, string text)
        {
            Reporter.Status(st, text);
        }
    }
}
