using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ASSIST_Plus.Utility.BuisnessObjects;

namespace ASSIST_Plus.ViewModels.BackstageContent
{
    /// <summary>
    /// View model of the program settings: which COM ports the transfer leaves out.
    /// </summary>
    public class SettingsViewModel
    {
        #region Constructor

        public SettingsViewModel()
        {
            _ = UpdateComPorts();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The known ports (long port name) and whether the transfer ignores them; the entries of
        /// <see cref="Library.Config.UserConfig.IgnorePortList"/>.
        /// </summary>
        public ObservableCollection<Pair<string, bool>> ComPorts { get; } = new ObservableCollection<Pair<string, bool>>();

        #endregion

        #region Methods

        /// <summary>
        /// Reads the available ports; a port not yet known is added to the ignore list as not ignored.
        /// </summary>
        public async Task UpdateComPorts()
        {
            var userConfig = Globals.Instance.UserConfig;
            if (userConfig == null)
                return;

            var availablePorts = await Task.Run(() => Globals.Instance.CommunicationManager.GetAvailableSerialPortnames(false));

            foreach (var port in availablePorts.Where(p => !string.IsNullOrEmpty(p.PortName)))
            {
                if (!userConfig.IgnorePortList.Any(i => i.Item1 == port.LongPortName))
                {
                    userConfig.IgnorePortList.Add(new Pair<string, bool>(port.LongPortName, false));
                }
            }

            ComPorts.Clear();
            foreach (var entry in userConfig.IgnorePortList)
            {
                entry.PropertyChanged -= Port_PropertyChanged;
                entry.PropertyChanged += Port_PropertyChanged;
                ComPorts.Add(entry);
            }
        }

        /// <summary>
        /// A port was (un)ticked: the transfer gets the new ignore list, the user settings are saved.
        /// </summary>
        private void Port_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(Pair<string, bool>.Item2))
                return;

            Globals.Instance.CommunicationManager.SetIgnorePorts(Globals.Instance.UserConfig.IgnorePortList.Where(i => i.Item2).Select(i => i.Item1).ToList());
            Globals.Instance.SaveUserConfig();
        }

        #endregion
    }
}
