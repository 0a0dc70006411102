using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using ASSIST_Plus.Controls;
using ASSIST_Plus.Notification;

namespace ASSIST_Plus
{
    public sealed partial class Globals
    {
        /// <summary>
        /// Meldungen der Statusleiste (das Hauptfenster bindet daran)
        /// </summary>
        public ObservableCollection<StatusbarItemControl> Notifications { get; } = new ObservableCollection<StatusbarItemControl>();

        /// <summary>
        /// Zeigt den Text als <see cref="TextNotification"/> und schließt sie nach der Dauer.
        /// </summary>
        partial void AddNotification(string text, TimeSpan duration)
        {
            var item = new StatusbarItemControl(new TextNotification(text));
            item.DoClose += (s, e) => Notifications.Remove(item);
            Notifications.Add(item);

            var timer = new DispatcherTimer { Interval = duration };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                item.InvokeDoClose();
            };
            timer.Start();
        }
    }
}
