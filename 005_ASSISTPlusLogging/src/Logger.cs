/*
 * Static logging front end over one shared NLog logger. Callers pass a LogMessage member whose
 * StringAttribute supplies the text, which can be filled with format parameters. Write maps the
 * project's LogLevel to NLog, then appends the caller's file, method and line below a separator
 * and emits a single entry. The Exception overloads log the exception twice: once as given and
 * once after Demystify, either at Fatal or at a chosen level.
 */
using ASSIST_Plus.Attribute;
using ASSIST_Plus.Utility.Attribute;
using NLog;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;

namespace ASSIST_Plus.Logging
{
    /// <summary>
    /// Loglevel
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Values rise with severity. Each value needs a case in MapLogLevel, or logging at that
        /// level throws.
        /// </summary>
        Trace = 0,
        Debug = 1,
        Info = 2,
        Warning = 3,
        Error = 4,
        Fatal = 5,
        Off = 6
    }

    public sealed class Logger
    {
        #region private members

        /// <summary>
        /// A single NLog logger, named by NLog after this class, serves every call.
        /// </summary>
        private static NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        private static void Write(LogLevel logLevel, string message, [CallerMemberName]string methodName = "", [CallerFilePath]string filePath = "", [CallerLineNumber]int lineNumber = 0, params string[] formatParameter)
        {
            var nlogLevel = MapLogLevel(logLevel);
            // Ensures the separator line is written only once, before the first metadata line.
            var metaInfoSeperator = false;

            var msg = message;

            var builder = new StringBuilder();

            // Formatting runs only when parameters are given, so braces in an unformatted message
            // stay literal; "Datei {0} fehlt" with ["a.txt"] becomes "Datei a.txt fehlt".
            if (formatParameter != null && formatParameter.Length > 0)
                builder.AppendLine(string.Format(msg, formatParameter));
            else
                builder.AppendLine(msg);

            var action = new Action<string>(delegate (string metadata)
            {
                if (!metaInfoSeperator)
                {
                    builder.AppendLine("-------------------");
                    metaInfoSeperator = true;
                }
                builder.AppendLine(metadata);
            });
            // Metadata lines come in the order file, method, line, each only when present; with
            // none present, no separator is written.
            if (!string.IsNullOrEmpty(filePath))
                action("Codedatei: " + filePath);
            if (!string.IsNullOrEmpty(methodName))
                action("Methode: " + methodName);
            if (lineNumber > 0)
                action($"Zeilenummer: {lineNumber}");

            // The whole text, message plus metadata, goes out as one NLog entry.
            _logger.Log(nlogLevel, builder.ToString());
        }

        #endregion

        #region public members

        public static void Exception(Exception exception, LogMessage message = LogMessage.COMMON_Error, params string[] formatParameter)
        {
            string msg = message.GetAttribute<StringAttribute>().Value;

            if (formatParameter != null && formatParameter.Length > 0)
                msg = string.Format(msg, formatParameter);

            _logger.Fatal(exception, msg);
            // Marker lines bracket the demystified copy so it can be told apart from the raw trace
            // logged just before.
            _logger.Fatal($"##!## Obere Exception Demystified ##!## ");
            _logger.Fatal(exception.Demystify(), msg);
            _logger.Fatal($"##!## Obere Exception Demystified ##!## ");
        }


        public static void Exception(Exception exception, LogLevel logLevel, LogMessage message = LogMessage.COMMON_Error, params string[] formatParameter)
        {
            var nlogLevel = MapLogLevel(logLevel);
            string msg = message.GetAttribute<StringAttribute>().Value;

            if (formatParameter != null && formatParameter.Length > 0)
                msg = string.Format(msg, formatParameter);

            // Logs at the chosen level without the marker lines that the Fatal overload adds.
            _logger.Log(nlogLevel, exception, msg);
            _logger.Log(nlogLevel, exception.Demystify(), msg);
        }

        /// <summary>
        /// The caller attributes fill in the calling member, file and line. To pass format
        /// parameters without overriding them, use the named argument formatParameter.
        /// </summary>
        public static void Write(LogLevel logLevel, LogMessage message, [CallerMemberName]string methodName = "", [CallerFilePath]string filePath = "", [CallerLineNumber]int lineNumber = 0, params string[] formatParameter)
        {
            Write(logLevel, message.GetAttribute<StringAttribute>().Value, methodName, filePath, lineNumber, formatParameter);
        }
        #endregion

        #region NLog stuff

        /// <summary>
        /// Warning maps to NLog's Warn; every other level maps to the NLog level of the same name.
        /// </summary>
        private static NLog.LogLevel MapLogLevel(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Trace:
                    return NLog.LogLevel.Trace;
                case LogLevel.Debug:
                    return NLog.LogLevel.Debug;
                case LogLevel.Info:
                    return NLog.LogLevel.Info;
                case LogLevel.Warning:
                    return NLog.LogLevel.Warn;
                case LogLevel.Error:
                    return NLog.LogLevel.Error;
                case LogLevel.Fatal:
                    return NLog.LogLevel.Fatal;
                case LogLevel.Off:
                    return NLog.LogLevel.Off;
            }

            // Reached for any enum value without a case here, e.g. a cast integer such as
            // (LogLevel)7; a new LogLevel member needs a case added above.
            throw new Exception("Übersetzung muss noch nachgetragen werden!");
        }

        #endregion
    }
}
