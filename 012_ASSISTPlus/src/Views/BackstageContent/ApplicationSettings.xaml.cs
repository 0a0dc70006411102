using System.Windows.Controls;

namespace ASSIST_Plus.Views.BackstageContent
{
    /// <summary>
    /// Interaktionslogik für ApplicationSettings.xaml: Datei, Name auf der Pipette und Beschreibung der geöffneten Akte
    /// </summary>
    public partial class ApplicationSettings : UserControl
    {
        /// <summary>
        /// Holds the most recently constructed view, so the static refresh reaches only that one.
        /// </summary>
        static ApplicationSettings _instance;

        public ApplicationSettings()
        {
            InitializeComponent();
            _instance = this;
            DataContext = Globals.Instance.CurrentConfig;
        }

        /// <summary>
        /// Shows the configuration that is open now; called whenever the file backstage opens.
        /// </summary>
        internal static void UpdateContent()
        {
            if (_instance != null)
                _instance.DataContext = Globals.Instance.CurrentConfig;
        }
    }
}
