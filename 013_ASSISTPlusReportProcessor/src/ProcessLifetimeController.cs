/*
 * Ties this process's lifetime to a parent process given by name and ID: a background task waits
 * for that parent to exit, then kills the current process. App starts it at startup only when both
 * a name and an ID were passed as arguments.
 */
using ASSIST_Plus.ReportInterface;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ASSIST_Plus.ReportProcessor
{
    public class ProcessLifetimeController
    {
        private static ProcessLifetimeController _instance;

        private ProcessLifetimeController()
        {

        }

        public static ProcessLifetimeController Instance =>
            _instance ?? (_instance = new ProcessLifetimeController());

        public void StartMonitor(string parentProcessName, int id)
        {
            Task.Run(() =>
            {
                var childProcess = Process.GetCurrentProcess();
                // Several processes can share a name, so the ID picks the parent; with no match
                // the result is null.
                var parentProcess = Process.GetProcessesByName(parentProcessName).FirstOrDefault(p => p.Id == id);
                AssistIOBridge.WriteConsoleLog(App.ParameterContainer.C_DebugLogLevel,
                    $"ProcessLifetimeController attached to \"{childProcess.ProcessName}\" (ID:{childProcess.Id}) -> Monitoring \"{parentProcess?.ProcessName}\" (ID:{parentProcess?.Id})");

                // A parent that is not found has already ended, so this process ends at once.
                parentProcess?.WaitForExit();
                AssistIOBridge.WriteConsoleLog(App.ParameterContainer.C_DebugLogLevel,
                    $"ProcessLifeController -> Parent process \"{parentProcessName}\" (ID:{id}) died!");
                // Kill ends the process at once, without the normal WPF shutdown.
                Process.GetCurrentProcess().Kill();
            });
        }

    }
}
