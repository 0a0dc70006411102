using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Logging;

namespace ASSIST_Plus.Utility
{
    /// <summary>
    /// DPI- und Bildschirmangaben für das Rendern von Controls (Report-Bilder)
    /// </summary>
    public static class DPIUtility
    {
        /// <summary>
        /// DPI-Verhalten des Prozesses. Das Setzen wirft eine Ausnahme, wenn Windows es ablehnt
        /// (z.B. wenn es bereits festgelegt ist).
        /// </summary>
        public static DPIUtilityCore.PROCESS_DPI_AWARENESS ProcessDPIAwareness
        {
            get
            {
                Marshal.ThrowExceptionForHR(DPIUtilityCore.GetProcessDpiAwareness(IntPtr.Zero, out DPIUtilityCore.PROCESS_DPI_AWARENESS value));
                return value;
            }
            set
            {
                Marshal.ThrowExceptionForHR(DPIUtilityCore.SetProcessDpiAwareness(value));
            }
        }

        /// <summary>
        /// Skalierungsfaktor (1.0 = 96 DPI) des Bildschirms, auf dem das Fenster liegt
        /// </summary>
        public static double GetScaleFactor(Window window)
        {
            return window != null ? VisualTreeHelper.GetDpi(window).DpiScaleX : 1.0;
        }

        /// <summary>
        /// Auflösung (Breite, Höhe) in Pixeln des Bildschirms, auf dem das Fenster liegt
        /// </summary>
        public static Tuple<int, int> GetResolution(Window window)
        {
            var screen = window != null ? window.GetScreen() : System.Windows.Forms.Screen.PrimaryScreen;
            return Tuple.Create(screen.Bounds.Width, screen.Bounds.Height);
        }

        /// <summary>
        /// Verkleinert eine Pixelgröße unter Beibehaltung des Seitenverhältnisses, bis sie in die Auflösung passt.
        /// </summary>
        public static (int width, int height) ClampToResolution(int width, int height, Tuple<int, int> resolution)
        {
            double factor = Math.Min(1.0, Math.Min((double)resolution.Item1 / width, (double)resolution.Item2 / height));
            return ((int)(width * factor), (int)(height * factor));
        }

        public static string GetOSVersion()
        {
            return Environment.OSVersion.VersionString;
        }

        /// <summary>
        /// Erfasst die aktuellen DPI-Angaben des Prozesses (Hauptbildschirm).
        /// </summary>
        public static DPICheckResult DPICheck()
        {
            return DPICheck(null);
        }

        /// <summary>
        /// Erfasst die aktuellen DPI-Angaben des Prozesses und des Fensters.
        /// </summary>
        public static DPICheckResult DPICheck(this Window window)
        {
            DPIUtilityCore.PROCESS_DPI_AWARENESS? awareness = null;
            if (DPIUtilityCore.GetProcessDpiAwareness(IntPtr.Zero, out DPIUtilityCore.PROCESS_DPI_AWARENESS value) == 0)
            {
                awareness = value;
            }

            return new DPICheckResult(awareness, window != null ? GetScaleFactor(window) : (double?)null, GetResolution(window), GetOSVersion());
        }

        /// <summary>
        /// Ergebnis von <see cref="DPICheck"/>
        /// </summary>
        public sealed class DPICheckResult
        {
            public DPICheckResult(DPIUtilityCore.PROCESS_DPI_AWARENESS? processDPIAwareness, double? scaleFactor, Tuple<int, int> resolution, string osVersion)
            {
                ProcessDPIAwareness = processDPIAwareness;
                ScaleFactor = scaleFactor;
                Resolution = resolution;
                OSVersion = osVersion;
            }

            public DPIUtilityCore.PROCESS_DPI_AWARENESS? ProcessDPIAwareness { get; }
            public double? ScaleFactor { get; }
            public Tuple<int, int> Resolution { get; }
            public string OSVersion { get; }

            public void Log(LogLevel logLevel, string message, [CallerMemberName] string methodName = "")
            {
                Logger.Write(logLevel, LogMessage.DEBUG_Complete, methodName, formatParameter:
                    $"{message}: ProcessDPIAwareness {ProcessDPIAwareness?.ToString() ?? "-"} ScaleFactor {ScaleFactor?.ToString() ?? "-"} " +
                    $"Screen resolution {Resolution.Item1},{Resolution.Item2} Operating System {OSVersion}");
            }
        }
    }

    /// <summary>
    /// Windows-Funktionen zur DPI-Einstellung des Prozesses (shcore.dll, ab Windows 8.1)
    /// </summary>
    public static class DPIUtilityCore
    {
        public enum PROCESS_DPI_AWARENESS
        {
            PROCESS_DPI_UNAWARE = 0,
            PROCESS_SYSTEM_DPI_AWARE = 1,
            PROCESS_PER_MONITOR_DPI_AWARE = 2
        }

        [DllImport("shcore.dll")]
        internal static extern int GetProcessDpiAwareness(IntPtr hprocess, out PROCESS_DPI_AWARENESS value);

        [DllImport("shcore.dll")]
        internal static extern int SetProcessDpiAwareness(PROCESS_DPI_AWARENESS value);
    }
}
