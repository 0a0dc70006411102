/*
 * Connects the report interface to the library's config loading and logging, and holds
 * InfoContainer, the serializable object that PipeServer.SendInfo sends to the report process.
 */
using System.IO;
using System.Runtime.CompilerServices;
using ASSIST_Plus.Library;
using ASSIST_Plus.Logging;

namespace ASSIST_Plus.ReportInterface
{
    public static class AssistIOBridge
    {
        public static bool LoadConfig(Stream stream, out AssistConfig config) =>
            AssistConfig.LoadConfig(stream, out config);

        /// <summary>
        /// Prints msg unchanged to the console, then logs a trimmed copy. The compiler fills
        /// methodName, filePath and lineNumber from the call site, so callers leave them out.
        /// </summary>
        public static void WriteConsoleLog(LogLevel logLevel, string msg, [CallerMemberName] string methodName = "",
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            System.Console.WriteLine(msg);
            Logger.Write(logLevel, LogMessage.DEBUG_Complete, methodName, filePath, lineNumber, msg.Trim());
        }
        
        /// <summary>
        /// Serializable because PipeServer.SendInfo turns it into bytes with BinaryFormatter.
        /// </summary>
        [System.Serializable]
        public class InfoContainer
        {
            public InfoContainer(string filePath, string applicationFilepath, System.Globalization.CultureInfo cultureInfo, string username)
            {
                FilePath = filePath;
                ApplicationFilepath = applicationFilepath;
                CultureInfo = cultureInfo;
                Username = username;
            }

            public string FilePath { get; }

            public string ApplicationFilepath { get; }

            public System.Globalization.CultureInfo CultureInfo { get; }
            
            public string Username { get; }
        }
    }
}
