using System.Windows.Controls;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Interaktionslogik für IxverenIcon.xaml
    /// </summary>
    public partial class IxverenIcon : IconControl
    {
        #region: Constructor

        /// <summary>
        /// Loads IxverenIcon.xaml; the control shows nothing until this runs.
        /// </summary>
        public IxverenIcon()
        {
            InitializeComponent();
        }
        #endregion
    }
}
