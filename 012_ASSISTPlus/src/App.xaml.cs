using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Config.FileManagement;
using ASSIST_Plus.Logging;
using ASSIST_Plus.ReportInterface.IPC;

namespace ASSIST_Plus
{
    /// <summary>
    /// Start des Programms: Arbeitsverzeichnis, Aufrufparameter, Einstellungen, dann der Splashscreen.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Eine als Parameter übergebene Akte (*.iaa) wird vor dem Splashscreen geöffnet; der
        /// Splashscreen öffnet dann das Hauptfenster statt des Startfensters.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            AppDomain.CurrentDomain.UnhandledException += (s, args) => Logger.Exception(args.ExceptionObject as Exception ?? new Exception(Convert.ToString(args.ExceptionObject)));
            DispatcherUnhandledException += (s, args) => Logger.Exception(args.Exception);
            TaskScheduler.UnobservedTaskException += (s, args) => Logger.Exception(args.Exception);

            // Relative Pfade der Parameter gelten für das Verzeichnis, aus dem gestartet wurde
            string configFile = e.Args.Where(a => string.Equals(Path.GetExtension(a), AssistConfig.ASSIST_CONFIG_EXTENSION, StringComparison.OrdinalIgnoreCase))
                                      .Select(Path.GetFullPath)
                                      .FirstOrDefault();

            // Konfigurationen und Bibliotheken liegen relativ zum Programmverzeichnis
            Logger.Write(LogLevel.Info, LogMessage.STARTUP_CurrentWorkingDirectory, formatParameter: Environment.CurrentDirectory);
            string exeDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            if (!string.Equals(Environment.CurrentDirectory, exeDirectory, StringComparison.OrdinalIgnoreCase))
            {
                Environment.CurrentDirectory = exeDirectory;
                Logger.Write(LogLevel.Info, LogMessage.STARTUP_WorkingDirectoryChanged, formatParameter: exeDirectory);
            }

            if (e.Args.Length > 0)
            {
                Logger.Write(LogLevel.Info, LogMessage.STARTUP_Parameter, formatParameter: string.Join(" ", e.Args));
            }

            // Vor dem ersten CheckBoxValueAttribute (Schritte, Standardwerte)
            Library.Library.GetLocalizedString = Globals.GetLocalizedString;
            Globals.Instance.Initialize();

            // Bis der Splashscreen offen ist, beendet das Schließen einer Fehlermeldung das Programm nicht
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            if (configFile != null)
            {
                Logger.Write(LogLevel.Info, LogMessage.STARTUP_OpenIaaFile);
                if (await Globals.Instance.OpenAssistConfig(new ConfigFileItem(configFile), false))
                {
                    Logger.Write(LogLevel.Info, LogMessage.STARTUP_LoadIaaFile);
                }
            }

            new Splashscreen().Show();
            ShutdownMode = ShutdownMode.OnLastWindowClose;
        }

        /// <summary>
        /// Schließt die Verbindungen, speichert die Benutzereinstellungen und beendet einen laufenden Report-Prozess.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            Globals.Instance.CommunicationManager.PutConnectionsToSleep(true);
            Globals.Instance.CommunicationManager.Dispose();
            Globals.Instance.SaveUserConfig();
            PipeServer.CancelCurrentReportProcess();

            base.OnExit(e);
        }
    }
}
