using System.Windows.Controls;
using ASSIST_Plus.Interface;

namespace ASSIST_Plus.Views.MainContent
{
    /// <summary>
    /// Interaction logic for MaterialView.xaml: pipette, tips and deck of the current
    /// configuration, and the labware on the deck. The DataContext is a MaterialViewModel.
    /// </summary>
    public partial class MaterialView : UserControl, IExtendedLifecycle
    {
        #region Constructor

        public MaterialView()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Passes the host's Loaded call on to the deck control, which redraws the deck of the
        /// current configuration.
        /// </summary>
        void IExtendedLifecycle.Loaded()
        {
            ((IExtendedLifecycle)DeckControl).Loaded();
        }

        void IExtendedLifecycle.Unloaded()
        {
            ((IExtendedLifecycle)DeckControl).Unloaded();
        }

        #endregion
    }
}
