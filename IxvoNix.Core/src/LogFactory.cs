/*
 * Sets up log4net from a configuration file and archives the previous run's log files. Configure
 * first calls Backup. Backup moves the application and communication logs from the working
 * directory into a new timestamped folder under Logs and prunes older folders down to the last
 * ten. Configure then sets up log4net and returns the two named loggers. Both steps resolve paths
 * from the process's current directory, so the working directory at startup decides where logs and
 * configuration are looked for.
 */
using log4net;
using log4net.Config;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.IO;

namespace IxvoNix.Core
{
    public static class LogFactory
    {
        private const string CONFIGURATION_FILE_NAME = @"log4net.config";
        private const string APPLICATION_LOG_FILE_NAME = "ApplicationLog.log";
        private const string COMMUNICATION_LOG_FILE_NAME = "CommunicationLog.log";
        private const int NUMBER_OF_LAST_FOLDERS_TO_KEEP = 10;

        /// <summary>
        /// Backups the log files, creating new folder with backup and deleting processed files
        /// </summary>
        public static void Backup()
        {
            string currentDirectory = Directory.GetCurrentDirectory();

            List<string> files = Directory.GetFiles(currentDirectory).ToList();

            Regex currentAppLogRegex = new Regex($@".*[\\/]{APPLICATION_LOG_FILE_NAME}");
            Regex currentCommLogRegex = new Regex($@".*[\\/]{COMMUNICATION_LOG_FILE_NAME}");

            var appLogFilePath = files.Find(x => currentAppLogRegex.IsMatch(x));
            var commLogFilePath = files.Find(x => currentCommLogRegex.IsMatch(x));

            string appPath = Path.Combine(currentDirectory, "Logs");
            DirectoryInfo appDir = Directory.CreateDirectory(appPath);

            // Nothing is archived unless both log files exist. CreateDirectory returns the
            // existing folder when Logs is already present.
            if (appDir.Exists && appLogFilePath != null && commLogFilePath != null)
            {
                var lastAppFileModDate = File.GetLastWriteTime(appLogFilePath);
                // The folder name carries the app log's last write time to the minute. A clash
                // with an existing folder adds a counter: Logs_<stamp>, then Logs_<stamp>(1), then
                // Logs_<stamp>(2).
                string baseLogFolderPath = Path.Combine(appPath, $"Logs_{lastAppFileModDate.ToString("yyyy_MM_dd_hh_mm")}");
                string newLogFolderPath = baseLogFolderPath;
                int folderIndex = 1;
                while (Directory.Exists(newLogFolderPath))
                {
                    newLogFolderPath = baseLogFolderPath + $"({folderIndex++})";
                }

                try
                {
                    Directory.CreateDirectory(newLogFolderPath);
                    File.Copy(appLogFilePath, Path.Combine(newLogFolderPath, APPLICATION_LOG_FILE_NAME), true);
                    File.Copy(commLogFilePath, Path.Combine(newLogFolderPath, COMMUNICATION_LOG_FILE_NAME), true);

                    // The originals are deleted only after both copies succeeded. Any exception in
                    // this block ends Backup without pruning.
                    File.Delete(appLogFilePath);
                    File.Delete(commLogFilePath);
                }
                catch
                {
                    return;
                }

                var appLogRegex = new Regex($@".*Logs_");

                // Entries are sorted oldest first by creation time and then filtered to backup
                // folders, so index 0 is the next one to remove.
                var appFolders = new DirectoryInfo(appPath).GetFileSystemInfos().OrderBy(x => x.CreationTime).ToList().Where(x => appLogRegex.IsMatch(x.FullName)).ToList();
                while (appFolders.Count > NUMBER_OF_LAST_FOLDERS_TO_KEEP)
                {
                    try
                    {
                        Directory.Delete(appFolders[0].FullName, true);
                    }
                    catch
                    {
                        // A folder that cannot be deleted stops pruning for this run instead of
                        // being skipped.
                        break;
                    }
                    appFolders.RemoveAt(0);
                }
            }
        }
        /// <summary>
        /// Creates log4net logger objects and returns an array of them, in order [ApplicationLogger, CommunicationLogger]
        /// </summary>
        /// <returns></returns>
        public static ILog[] Configure()
        {
            Backup();

            string configPath = Path.Combine(Directory.GetCurrentDirectory(), "Properties", CONFIGURATION_FILE_NAME);
            // Without Properties/log4net.config no logging is set up and null is returned.
            // Reporter checks for this before it logs.
            if (File.Exists(configPath))
            {
                FileInfo loggerProperties = new FileInfo(configPath);
                // ConfigureAndWatch also re-reads the file when it changes while the application
                // runs.
                XmlConfigurator.ConfigureAndWatch(LogManager.GetRepository(Assembly.GetEntryAssembly()), loggerProperties);
                var AppLogger = LogManager.GetLogger(Assembly.GetExecutingAssembly(), "Application");
                var CommLogger = LogManager.GetLogger(Assembly.GetExecutingAssembly(), "Communication");
                return new ILog[] { AppLogger, CommLogger };
            }
            return null;
        }
    }
}
