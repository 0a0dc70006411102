using System;
using System.Collections.Generic;
using System.Windows;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Report;
using ASSIST_Plus.ReportInterface;
using ASSIST_Plus.Utility;
using WPFLocalizeExtension.Engine;
using ASSIST_Plus.ReportInterface.IPC;
using ASSIST_Plus.Extensions;

namespace ASSIST_Plus.ReportProcessor
{
    public partial class App : Application
    {
        public static Dictionary<string,string> StartupArguments { get; private set; }

        private static ParameterContainer _parameterContainer;

        public static ParameterContainer ParameterContainer => _parameterContainer ?? (_parameterContainer = new ParameterContainer());

        public static ReportExitCode ExitCode
        {
            get { return (ReportExitCode)Environment.ExitCode; }
            set { Environment.ExitCode = (int) value; }
        }
        
        protected override void OnStartup(StartupEventArgs e)
        {
            ReadArguments(e.Args);

            if (ParameterContainer.R_ProcessName != null && ParameterContainer.R_ProcessID.HasValue)
            {
                ProcessLifetimeController.Instance.StartMonitor(ParameterContainer.R_ProcessName, ParameterContainer.R_ProcessID.Value);
            }

            switch (ParameterContainer.DebugMode)
            {
                case ReportDebugMode.Advanced:
                case ReportDebugMode.Advanced_Set:
                    Console.WriteLine("IPC Client -> Debug mode: Advanced");
                    PrintImageExtensioncs.DEBUG_MODE = true;
#if DEBUG
                    System.Diagnostics.Debugger.Launch();
#else
                    Console.WriteLine("IPC Client -> [!] Not a Debug build. Debugger will not be launched.");
#endif
                    break;
                case ReportDebugMode.Full:
                    Console.WriteLine("IPC Client -> Debug mode: Full");
                    PrintImageExtensioncs.DEBUG_MODE = true;
#if DEBUG
                    System.Diagnostics.Debugger.Launch();
#else
                    Console.WriteLine("IPC Client -> [!] Not a Debug build. Debugger will not be launched.");
#endif
                    break;
                case ReportDebugMode.UIOnly:
                    Console.WriteLine("IPC Client -> Debug mode: UIOnly");
                    PrintImageExtensioncs.DEBUG_MODE = true;
                    break;
                case ReportDebugMode.Off:
                    Console.WriteLine("IPC Client -> Debug mode: Off");
                    break;
            }

            Logger.Write(ParameterContainer.C_DebugLogLevel, LogMessage.DEBUG_Complete, formatParameter: $"IPC Client -> Debug mode: {ParameterContainer.DebugMode}");
            if (ParameterContainer.DebugMode == ReportDebugMode.Advanced || ParameterContainer.DebugMode == ReportDebugMode.Advanced_Set)
            {
                DPIUtility.DPICheck().Log(ParameterContainer.C_DebugLogLevel, "Initial DPI-Settings");

                if (ParameterContainer.DebugMode == ReportDebugMode.Advanced_Set)
                {
                    try
                    {
                        Logger.Write(ParameterContainer.C_DebugLogLevel, LogMessage.DEBUG_Complete, formatParameter: "ProcessDPIAwarness Set to PROCESS_DPI_UNAWARE");
                        DPIUtility.ProcessDPIAwareness = DPIUtilityCore.PROCESS_DPI_AWARENESS.PROCESS_DPI_UNAWARE;
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex, LogMessage.SINGLELOGMESSAGE_Exception, "Fehler beim Setzten der ProcessDPIAwarness");
                    }
                }
            }

            LocalizeDictionary.Instance.Culture = Globals.DEFAULT_CULTURE;
            base.OnStartup(e);
            new MainWindow().Show();

            if (ParameterContainer.DebugMode == ReportDebugMode.Advanced || ParameterContainer.DebugMode == ReportDebugMode.Advanced_Set)
            {
                DPIUtility.DPICheck(Current.MainWindow).Log(ParameterContainer.C_DebugLogLevel, "Main Window DPI-Settings");
            }
        }

        static void ReadArguments(string[] args)
        {
            StartupArguments = new Dictionary<string, string>();
            foreach (var arg in args)
            {
                var index = arg.IndexOf(":");

                if (index == -1) continue;
                var key = arg.Substring(0, index);
                var value = arg.Substring(index + 1);

                if (value.StartsWith("\""))
                {
                    value = value.Substring(1, value.Length - 2);
                }

                StartupArguments[key] = value;
            }

            if (StartupArguments.ContainsKey("container"))
            {
                Console.WriteLine("IPC Client -> Reading ReportSettingsContainer\n\t\t[");
                _parameterContainer = ParameterContainer.FromArgumentString(StartupArguments["container"]);
                Console.WriteLine("\t\t]");

                Logger.Write(ParameterContainer.C_DebugLogLevel, LogMessage.DEBUG_Complete, formatParameter: "ParameterContainer received: " + StartupArguments["container"]);

                PipeClient.DEBUG_LOGLEVEL = ParameterContainer.C_DebugLogLevel;
                PipeClient.DEBUG_MODE = ParameterContainer.DebugMode;
            }

            if (StartupArguments.ContainsKey("pname") && StartupArguments.ContainsKey("pid"))
            {
                ParameterContainer.R_ProcessName = StartupArguments["pname"];
                int.TryParse(StartupArguments["pid"], out var id);
                ParameterContainer.R_ProcessID = id;
            }

            if (StartupArguments.ContainsKey("out") && StartupArguments.ContainsKey("in"))
            {
                ParameterContainer.R_ServerHandleIn = StartupArguments["in"];
                ParameterContainer.R_ServerHandleOut = StartupArguments["out"];
            }
            
        }
    }
}
