using System;
using System.Diagnostics;
using System.IO;
using Serilog;

namespace RDMExport
{
    /// <summary>
    /// One log file for each start of the program, named by its start time: the first use sets up
    /// Serilog's static logger, so the forms' own Log calls write to the same file.
    /// </summary>
    public static class LoggingHelper
    {
        public static readonly string LogFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "RDMExport_" + Process.GetCurrentProcess().StartTime.ToString("yyyyMMdd_HHmmss") + ".log");

        static LoggingHelper()
        {
            Log.Logger = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.File(LogFilePath, shared: true).CreateLogger();
        }

        public static void Info(string message) => Log.Information(message);

        public static void Warn(string message) => Log.Warning(message);

        public static void Error(string message) => Log.Error(message);

        /// <summary>
        /// This start's log as it stands, read while the logger still writes to it.
        /// </summary>
        public static string ReadLogFile()
        {
            using (var stream = new FileStream(LogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
