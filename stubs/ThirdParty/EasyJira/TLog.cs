// Stand-in for the log helper shipped with the EasyJira package's examples (namespace
// EasyJira.Examples): writes the game's log messages to a file that can be attached to an issue.
using System;
using System.IO;
using UnityEngine;

namespace EasyJira.Examples
{
    public class TLog
    {
        private readonly object sync = new object();
        private string logFilePath;
        private bool withTimestamps;
        private bool withStackTraces;

        /// <summary>
        /// Starts a new log file and returns its path. The file is customLogPath + logFileName when
        /// useCustomPath is set and customLogPath is given, else Application.persistentDataPath +
        /// logFileName. header is the first line; every later log message is appended, with the
        /// time when withTimestamps is set and with the stack trace of errors and exceptions when
        /// withStackTraces is set.
        /// </summary>
        public string initializeLog(bool useCustomPath, string customLogPath, string logFileName, string header, bool withTimestamps, bool withStackTraces)
        {
            string folder = useCustomPath && !string.IsNullOrEmpty(customLogPath) ? customLogPath : Application.persistentDataPath;
            logFilePath = folder + logFileName;
            this.withTimestamps = withTimestamps;
            this.withStackTraces = withStackTraces;
            string directory = Path.GetDirectoryName(logFilePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(logFilePath, Line(header) + Environment.NewLine);
            Application.logMessageReceived -= OnLogMessageReceived;
            Application.logMessageReceived += OnLogMessageReceived;
            return logFilePath;
        }

        private string Line(string text)
        {
            return withTimestamps ? "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "] " + text : text;
        }

        private void OnLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            string entry = Line(type + ": " + condition);
            if (withStackTraces && (type == LogType.Error || type == LogType.Exception) && !string.IsNullOrEmpty(stackTrace))
            {
                entry += Environment.NewLine + stackTrace.TrimEnd();
            }
            lock (sync)
            {
                try
                {
                    File.AppendAllText(logFilePath, entry + Environment.NewLine);
                }
                catch (IOException)
                {
                    // The file was removed or is in use (e.g. deleted after a report was sent):
                    // the message is not kept.
                }
            }
        }
    }
}
